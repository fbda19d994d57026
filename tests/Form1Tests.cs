/*
 * xUnit tests that build and show a real Form1 and drive it the way a user would, through toolbar
 * PerformClick and keystrokes fed to its private handlers by reflection. They then read private
 * fields to check generated problems, scoring, navigation, the top-five records and the settings
 * dialog. Parallel runs are disabled because every test shares the same record.dat and current
 * directory. The static constructor redirects both before any Form1 exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace Cyrato
{
	/// <summary>
	/// Form1 を Main と同じように作って表示し、ツールバーとキー入力から各ジョブを試します。
	/// </summary>
	public class Form1Tests
	{
		/// <summary>
		/// Runs once before any test. Moving the working folder to temp means a chime found there
		/// cannot hide a wrong load path.
		/// </summary>
		static Form1Tests()
		{
			// record.dat は一時フォルダに置く。作業フォルダはチャイムのないところにする
			Environment.SetEnvironmentVariable("XDG_DATA_HOME",Path.Combine(Path.GetTempPath(),"AnzanTrainer.Tests"));
			Directory.SetCurrentDirectory(Path.GetTempPath());
		}

		//----------------------------------------------------------------
		// 補助関数
		//----------------------------------------------------------------
		static string RecordFile()
		{
			return Path.Combine(Application.LocalUserAppDataPath,"record.dat");
		}
		static T Get<T>(Form1 f,string name)
		{
			// GetField returns null for an unknown name, so a misspelled field fails here with
			// NullReferenceException rather than a clear message.
			return (T)typeof(Form1).GetField(name,BindingFlags.NonPublic|BindingFlags.Instance).GetValue(f);
		}
		static void Set(Form1 f,string name,object value)
		{
			typeof(Form1).GetField(name,BindingFlags.NonPublic|BindingFlags.Instance).SetValue(f,value);
		}
		static void Call(Form1 f,string name,params object[] args)
		{
			// An exception thrown by the handler surfaces wrapped in TargetInvocationException.
			typeof(Form1).GetMethod(name,BindingFlags.NonPublic|BindingFlags.Instance).Invoke(f,args);
		}
		static void Key(Form1 f,string keys)
		{
			foreach (char c in keys) {
				// Each character is one keypress: "\r" acts as Enter and "\b" as Backspace, so a
				// string scripts a whole input sequence.
				Call(f,"Form1_KeyPress",f,new KeyPressEventArgs(c));
			}
		}
		static Form1 Open()
		{
			Form1 f=new Form1();
			f.Show();
			return f;
		}
		static void Start(Form1 f,int level,int mode)
		{
			// level indexes 初級, 中級, 上級, 練習 and mode indexes かけ算, わり算, 見取り, matching the lists
			// checked at startup.
			Get<ToolStripComboBox>(f,"toolStripComboBox1").SelectedIndex=level;
			Get<ToolStripComboBox>(f,"toolStripComboBox2").SelectedIndex=mode;
			Get<ToolStripButton>(f,"toolStripButton1").PerformClick();
		}
		static void Stop(Form1 f)
		{
			Get<ToolStripButton>(f,"toolStripButton2").PerformClick();
		}
		// 練習設定を押し、開いたダイアログで act を実行する（act が閉じる）
		static void Dialog(Form1 f,Action<Form2> act)
		{
			// The click below returns only after the dialog closes, so act has to run from this
			// timer, which keeps ticking inside the dialog's message loop. Stopping the timer
			// first keeps act from running twice.
			Timer t=new Timer();
			t.Interval=50;
			t.Tick+=delegate {
				Form2 d=Application.OpenForms.OfType<Form2>().FirstOrDefault();
				if (d==null) return;
				t.Stop();
				act(d);
			};
			t.Start();
			Get<ToolStripButton>(f,"toolStripButton3").PerformClick();
			t.Dispose();
		}
		static NumericUpDown Num(Form2 d,int k,int l)
		{
			// Relies on Form2's control names. Asking for a column with no control, such as l=4
			// for k<2, throws on [0].
			return (NumericUpDown)d.Controls.Find("numericUpDown"+k.ToString()+l.ToString(),true)[0];
		}
		static void Click(Form2 d,string name)
		{
			((Button)d.Controls.Find(name,true)[0]).PerformClick();
		}

		// v が digit 桁の 2 以上の整数を 10^dot 倍した値であること
		static void AssertNum(decimal v,int digit,int dot)
		{
			// Example: v=0.35, digit 2, dot -2 gives n=35, a whole number in 10..99. The lower
			// bound of 2 means a one-digit factor may never be 0 or 1.
			decimal n=v/(decimal)Math.Pow(10,dot);
			Assert.Equal(Math.Floor(n),n);
			Assert.InRange(n,Math.Max(2,(decimal)Math.Pow(10,digit-1)),(decimal)Math.Pow(10,digit)-1);
		}
		static void AssertKakezan(Form1 f,Func<int,int,int> pat)
		{
			decimal[,] q=Get<decimal[,]>(f,"listQ");
			decimal[] a=Get<decimal[]>(f,"ansQ");
			for (int i=0; i<40; i++) {
				Assert.Equal(2,Get<int[]>(f,"nlistQ")[i]);
				AssertNum(q[i,0],pat(i,0),pat(i,2));
				AssertNum(q[i,1],pat(i,1),pat(i,3));
				// 四捨五入でなく切り捨て
				Assert.Equal(Math.Floor(q[i,0]*q[i,1]*1000)/1000,a[i]);
			}
		}
		static void AssertWarizan(Form1 f,Func<int,int,int> pat)
		{
			decimal[,] q=Get<decimal[,]>(f,"listQ");
			decimal[] a=Get<decimal[]>(f,"ansQ");
			for (int i=0; i<40; i++) {
				AssertNum(q[i,1],pat(i,0),pat(i,2));
				AssertNum(a[i],pat(i,1),pat(i,3));
				// Both directions must be exact, so the quotient is a whole number of its own
				// scale with no rounding.
				Assert.Equal(q[i,1]*a[i],q[i,0]);
				Assert.Equal(a[i],q[i,0]/q[i,1]);
			}
		}
		static void AssertMitori(Form1 f,Func<int,int,int> pat)
		{
			decimal[,] q=Get<decimal[,]>(f,"listQ");
			decimal[] a=Get<decimal[]>(f,"ansQ");
			for (int i=0; i<40; i++) {
				int n=pat(i,0);
				Assert.Equal(n,Get<int[]>(f,"nlistQ")[i]);
				int[] width=new int[3];
				int minus=0;
				decimal sum=0;
				for (int k=0; k<n; k++) {
					if (q[i,k]<0) minus++;
					// Index is how many digits a term has beyond the base width. With base 2, -345
					// counts in width[1]. A term three or more digits wider throws and fails the
					// test.
					width[Math.Abs(q[i,k]).ToString().Length-pat(i,1)]++;
					sum+=q[i,k];
					// The running total must never go negative at any step, not just at the end.
					Assert.True(sum>=0);
				}
				Assert.True(sum>0);
				Assert.Equal(sum,a[i]);
				// Expected counts are base-width terms, one-digit-wider terms and two-digit-wider
				// terms, in that order.
				Assert.Equal(new[]{n-pat(i,2)-pat(i,3),pat(i,2),pat(i,3)},width);
				Assert.Equal(pat(i,4),minus);
			}
		}

		//----------------------------------------------------------------
		// 起動
		//----------------------------------------------------------------
		[Fact]
		public void StartShowsListsAndEmptyRecordTable()
		{
			File.Delete(RecordFile());
			using (Form1 f=Open()) {
				Assert.Equal(new object[]{"初級","中級","上級","練習"},Get<ToolStripComboBox>(f,"toolStripComboBox1").Items.Cast<object>());
				Assert.Equal(new object[]{"かけ算","わり算","見取り"},Get<ToolStripComboBox>(f,"toolStripComboBox2").Items.Cast<object>());
				// 問題がなければ記録表を描く。record.dat がなければどの枠も空
				Assert.All(Get<int[]>(f,"nlistQ"),n=>Assert.Equal(0,n));
				Assert.All(Get<int[,,]>(f,"pointMax").Cast<int>(),p=>Assert.Equal(0,p));
				Assert.All(Get<DateTime[,,]>(f,"dateTime").Cast<DateTime>(),d=>Assert.Equal(DateTime.MinValue,d));
				// チャイムは作業フォルダでなくプログラムのフォルダから読むこと（Mono の Play は見つからないと別スレッドで落ちる）
				foreach (string name in new[]{"hajime","seikai","zannen","shuryo","kiroku"}) {
					// Load throws if a chime file is missing. Since the working folder is temp,
					// this passes only when Form1 builds its paths from the program folder.
					Get<System.Media.SoundPlayer>(f,name).Load();
				}
			}
		}

		//----------------------------------------------------------------
		// 問題の生成
		//----------------------------------------------------------------
		[Fact]
		public void KakezanFollowsKakezanPat()
		{
			using (Form1 f=Open()) {
				// 初級は 1 桁の因数で genNum が 0 と 1 を出さないこと、上級は位取りと切り捨て
				foreach (int level in new[]{0,2}) {
					Start(f,level,0);
					AssertKakezan(f,(i,c)=>f.kakezanPat[level,i,c]);
					Stop(f);
				}
			}
		}
		[Fact]
		public void WarizanIsExactAndFollowsWarizanPat()
		{
			using (Form1 f=Open()) {
				Start(f,2,1);
				AssertWarizan(f,(i,c)=>f.warizanPat[2,i,c]);
			}
		}
		[Fact]
		public void MitoriFollowsMitoriPatAndStaysPositive()
		{
			using (Form1 f=Open()) {
				Start(f,2,2);
				AssertMitori(f,(i,c)=>f.mitoriPat[2,i,c]);
			}
		}

		//----------------------------------------------------------------
		// 解答と移動
		//----------------------------------------------------------------
		[Fact]
		public void AnsweringMarksRightAnswersOnly()
		{
			using (Form1 f=Open()) {
				Start(f,0,0);
				decimal[] a=Get<decimal[]>(f,"ansQ");
				Key(f,"12.5\b");
				// Backspace removes only the last character, so "12.5" becomes "12.".
				Assert.Equal("12.",Get<string>(f,"input"));
				// 間違いと空の Enter は同じ問題のまま、入力を消す
				Key(f,"\r\r");
				Assert.Equal("",Get<string>(f,"input"));
				Assert.Equal(0,Get<int>(f,"count"));
				Assert.Equal(0,Get<int>(f,"point"));
				Assert.False(Get<bool[]>(f,"flagQ")[0]);
				// 末尾の 0 は値を変えない
				Key(f,a[0].ToString()+".00\r");
				Assert.True(Get<bool[]>(f,"flagQ")[0]);
				// A right answer scores 5 points and moves on to the next problem.
				Assert.Equal(5,Get<int>(f,"point"));
				Assert.Equal(1,Get<int>(f,"count"));
				// 解いた問題に戻ってもう一度答えても点は増えない
				Key(f,"-"+a[0].ToString()+"\r");
				Assert.Equal(5,Get<int>(f,"point"));
				Assert.Equal(1,Get<int>(f,"count"));
				// 40 問目の次は 1 問目
				Set(f,"count",39);
				Key(f,a[39].ToString()+"\r");
				// Problem 39 answered correctly wraps count to 0 and adds the second 5 points.
				Assert.Equal(0,Get<int>(f,"count"));
				Assert.Equal(10,Get<int>(f,"point"));
				// 止まっているときは + と - のほかは効かない
				Stop(f);
				Key(f,"\r5\b.");
				Assert.Equal("",Get<string>(f,"input"));
				Assert.Equal(0,Get<int>(f,"count"));
				Assert.Equal(10,Get<int>(f,"point"));
			}
		}
		[Fact]
		public void PlusAndMinusWrapAndClearInput()
		{
			using (Form1 f=Open()) {
				Start(f,0,0);
				Key(f,"-");
				Assert.Equal(39,Get<int>(f,"count"));
				Key(f,"7+");
				Assert.Equal(0,Get<int>(f,"count"));
				Assert.Equal("",Get<string>(f,"input"));
				Stop(f);
				Key(f,"+");
				// Navigation keeps working after Stop: "+" moves from 0 to 1.
				Assert.Equal(1,Get<int>(f,"count"));
			}
		}

		//----------------------------------------------------------------
		// 終了と記録
		//----------------------------------------------------------------
		[Fact]
		public void StopEntersScoreIntoTopFive()
		{
			using (Form1 f=Open()) {
				int[,,] pm=Get<int[,,]>(f,"pointMax");
				DateTime[,,] dt=Get<DateTime[,,]>(f,"dateTime");
				// Seeds the 中級 見取り table with 50, 40, 30, 20, 10 dated day 1 to 5, plays one
				// round, forces the score to p, then returns the table.
				Func<int,int[]> round=p=>{
					for (int i=0; i<5; i++) {
						pm[1,2,i]=50-10*i;
						dt[1,2,i]=new DateTime(2000,1,i+1);
					}
					Start(f,1,2);
					Set(f,"point",p);
					Stop(f);
					return Enumerable.Range(0,5).Select(i=>pm[1,2,i]).ToArray();
				};
				// 35 goes in at index 2 and pushes 30 and 20 down with their dates, so dt[1,2,3]
				// holds day 3. The old 10 falls off.
				Assert.Equal(new[]{50,40,35,30,20},round(35));
				Assert.Equal(new DateTime(2000,1,3),dt[1,2,3]);
				Assert.Equal(new DateTime(2000,1,4),dt[1,2,4]);
				// 同点は古い記録が上
				Assert.Equal(new[]{50,40,40,30,20},round(40));
				Assert.Equal(new DateTime(2000,1,2),dt[1,2,1]);
				Assert.NotEqual(new DateTime(2000,1,2),dt[1,2,2]);
				// 5 is below every entry, so the table and day 5 at the bottom stay unchanged.
				Assert.Equal(new[]{50,40,30,20,10},round(5));
				Assert.Equal(new DateTime(2000,1,5),dt[1,2,4]);
				// ストップでリストとボタンが戻る
				Assert.False(Get<Timer>(f,"timer1").Enabled);
				Assert.True(Get<ToolStripComboBox>(f,"toolStripComboBox1").Enabled);
				Assert.True(Get<ToolStripComboBox>(f,"toolStripComboBox2").Enabled);
				Assert.True(Get<ToolStripButton>(f,"toolStripButton1").Enabled);
				Assert.False(Get<ToolStripButton>(f,"toolStripButton2").Enabled);
				Assert.True(Get<ToolStripButton>(f,"toolStripButton3").Enabled);
			}
		}
		[Fact]
		public void ClockEndsRoundAtTick180AndPracticeKeepsNoRecord()
		{
			using (Form1 f=Open()) {
				int[,,] pm=Get<int[,,]>(f,"pointMax");
				Start(f,0,1);
				Set(f,"point",15);
				for (int i=0; i<179; i++) {
					// Each tick is one clock step. The round ends on the 180th call, which records
					// the score and stops timer1.
					Call(f,"timer1_Tick",f,EventArgs.Empty);
				}
				Assert.True(Get<Timer>(f,"timer1").Enabled);
				Call(f,"timer1_Tick",f,EventArgs.Empty);
				Assert.False(Get<Timer>(f,"timer1").Enabled);
				Assert.Equal(15,pm[0,1,0]);
				int[] before=pm.Cast<int>().ToArray();
				// Level 3 is 練習, which leaves pointMax untouched even after a score of 100.
				Start(f,3,1);
				Set(f,"point",100);
				Stop(f);
				Assert.Equal(before,pm.Cast<int>().ToArray());
			}
		}
		[Fact]
		public void RecordsAreKeptAcrossRuns()
		{
			File.Delete(RecordFile());
			Form1 f=Open();
			Start(f,2,1);
			Set(f,"point",25);
			Stop(f);
			// Changed before Close so that the saved settings are checked on reload too.
			f.renshuPat[2,0]=5;
			f.Close();
			Assert.Equal(105,File.ReadAllLines(RecordFile(),Encoding.GetEncoding("shift_jis")).Length);
			using (Form1 g=Open()) {
				Assert.Equal(Get<int[,,]>(f,"pointMax"),Get<int[,,]>(g,"pointMax"));
				// Compared as text, so only the part of the time that ToString shows has to
				// survive the round trip.
				Assert.Equal(Get<DateTime[,,]>(f,"dateTime")[2,1,0].ToString(),Get<DateTime[,,]>(g,"dateTime")[2,1,0].ToString());
				Assert.Equal(f.renshuPat,g.renshuPat);
			}
		}

		//----------------------------------------------------------------
		// 練習設定
		//----------------------------------------------------------------
		[Fact]
		public void PracticeSettingsEditRenshuPat()
		{
			using (Form1 f=Open()) {
				int[,] shown=new int[3,5];
				// 開くと renshuPat を示し、キャンセルでは変えない
				Dialog(f,d=>{
					for (int k=0; k<3; k++) {
						// Only かけ算 and わり算 stop at four columns, because their fifth control does
						// not exist.
						for (int l=0; l<(k<2 ? 4 : 5); l++) {
							shown[k,l]=(int)Num(d,k,l).Value;
						}
					}
					Num(d,0,0).Value=4;
					Click(d,"button2");
				});
				Assert.Equal(f.renshuPat,shown);
				// The 4 typed before Cancel must not reach renshuPat.
				Assert.Equal(2,f.renshuPat[0,0]);
				// 止まらない値は受け付けない：増やす項は口数まで、マイナスは口数の半分未満
				Dialog(f,d=>{
					Num(d,0,0).Value=4;
					Num(d,0,2).Value=-1;
					Num(d,1,3).Value=-2;
					// 口数 6 caps column 2 at 6 and minus at (6-1)/2 = 2. Column 2 at 2 then leaves
					// column 3 at most 4.
					Num(d,2,0).Value=6;
					Num(d,2,2).Value=2;
					Num(d,2,3).Value=4;
					Num(d,2,3).Text="5";
					// Typed text above the Maximum is clamped when Value is read, so 5 becomes 4
					// and, below, 3 becomes 2.
					Assert.Equal(4,Num(d,2,3).Value);
					Num(d,2,4).Value=2;
					Num(d,2,4).Text="3";
					Assert.Equal(2,Num(d,2,4).Value);
					Click(d,"button1");
				});
				// Column 4 of the first two rows stays 0 because it has no control to copy from.
				Assert.Equal(new[,]{{4,1,-1,0,0},{1,2,0,-2,0},{6,2,2,4,2}},f.renshuPat);
				// 練習の問題は renshuPat に従う
				Start(f,3,0);
				// In 練習 every one of the 40 problems uses the same renshuPat row, so the problem
				// index i is ignored.
				AssertKakezan(f,(i,c)=>f.renshuPat[0,c]);
				Stop(f);
				Start(f,3,1);
				AssertWarizan(f,(i,c)=>f.renshuPat[1,c]);
				Stop(f);
				Start(f,3,2);
				AssertMitori(f,(i,c)=>f.renshuPat[2,c]);
			}
		}
	}
}
