/*
 * Shows the practice settings as one row of NumericUpDown controls per mode and copies them into
 * form1.renshuPat only when OK is pressed. The Cancel button has no handler, so cancelling leaves
 * renshuPat unchanged. Columns whose name is null get no control, and every loop skips those null
 * slots. In the 見取り row, any change recomputes the upper limits of the add and minus columns from
 * 口数.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cyrato
{
	/// <summary>
	/// 練習設定ダイアログ。Form1.renshuPat をモードごとに一行で編集します。
	/// </summary>
	public class Form2 : System.Windows.Forms.Form
	{
		Form1 form1;

		// 行はモード、列は renshuPat の列。かけ算・わり算は kakezanPat と同じ四列、見取りは
		// mitoriPat と同じ五列。
		string[] modeName={"かけ算","わり算","見取り"};
		/// <summary>
		/// A null name ends that mode's row: InitializeComponent stops at the first null, so
		/// numericUpDown[k,4] stays null for かけ算 and わり算.
		/// </summary>
		string[,] colName={
			{"左の桁","右の桁","左の位取り","右の位取り",null},
			{"割る数の桁","商の桁","割る数の位取り","商の位取り",null},
			{"口数","桁","1桁増","2桁増","マイナス"}};
		// 範囲は固定パターンが使う値を含む。見取りの増やす数とマイナスの上限は
		// mitori_ValueChanged が口数から決める。
		int[,] colMin={{1,1,-4,-4,0},{1,1,-4,-4,0},{1,1,0,0,0}};
		int[,] colMax={{5,5,1,1,0},{5,5,1,1,0},{10,5,10,10,10}};

		private System.Windows.Forms.NumericUpDown[,] numericUpDown;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		public Form2(Form1 f)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			form1=f;
			// 現在の練習設定を表示
			for (int k=0; k<3; k++) {
				for (int l=0; l<5; l++) {
					if (numericUpDown[k,l]!=null) {
						// The loop visits column 0 first, so setting 口数 fires mitori_ValueChanged
						// and tightens the later 見取り limits before their values are loaded.
						numericUpDown[k,l].Value=form1.renshuPat[k,l];
					}
				}
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナサポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			this.numericUpDown=new System.Windows.Forms.NumericUpDown[3,5];
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// 各モードの行
			// 
			for (int k=0; k<3; k++) {
				Label label=new System.Windows.Forms.Label();
				label.Location = new System.Drawing.Point(8, k*56+26);
				label.Size = new System.Drawing.Size(56, 20);
				label.Text = modeName[k];
				this.Controls.Add(label);
				for (int l=0; l<5 && colName[k,l]!=null; l++) {
					Label head=new System.Windows.Forms.Label();
					head.Location = new System.Drawing.Point(l*84+64, k*56+6);
					head.Size = new System.Drawing.Size(84, 16);
					head.Text = colName[k,l];
					this.Controls.Add(head);
					NumericUpDown num=new System.Windows.Forms.NumericUpDown();
					num.Location = new System.Drawing.Point(l*84+64, k*56+24);
					num.Minimum = colMin[k,l];
					num.Maximum = colMax[k,l];
					num.Name = "numericUpDown"+k.ToString()+l.ToString();
					num.Size = new System.Drawing.Size(72, 19);
					if (k==2) {
						num.ValueChanged += new System.EventHandler(this.mitori_ValueChanged);
					}
					this.numericUpDown[k,l]=num;
					this.Controls.Add(num);
				}
			}
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(316, 176);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(400, 176);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.Text = "キャンセル";
			// 
			// Form2
			// 
			this.AcceptButton = this.button1;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(488, 208);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form2";
			this.ShowInTaskbar = false;
			this.Text = "練習設定";
			this.ResumeLayout(false);

		}
		#endregion

		//----------------------------------------------------------------
		// 見取りの上限を口数に合わせる
		//----------------------------------------------------------------
		private void mitori_ValueChanged(object sender, System.EventArgs e)
		{
			int n=(int)numericUpDown[2,0].Value;
			// digit1Add と digit2Add は元の桁の項しか選ばないので、増やす数の合計は口数まで。
			numericUpDown[2,2].Maximum=n;
			// Runs again whenever column 2 changes, so the two add counts together never exceed
			// 口数. Example: 口数 6 with 2 in column 2 gives column 3 a maximum of 4.
			numericUpDown[2,3].Maximum=n-numericUpDown[2,2].Value;
			// マイナスの項がプラスの項以上だと合計が正になりにくく、口数と同じなら
			// Mitori は終わらない。
			numericUpDown[2,4].Maximum=(n-1)/2;
		}

		//----------------------------------------------------------------
		// OKボタン
		//----------------------------------------------------------------
		private void button1_Click(object sender, System.EventArgs e)
		{
			for (int k=0; k<3; k++) {
				for (int l=0; l<5; l++) {
					if (numericUpDown[k,l]!=null) {
						// Null slots are skipped, so renshuPat[0,4] and [1,4] are never written.
						form1.renshuPat[k,l]=(int)numericUpDown[k,l].Value;
					}
				}
			}
		}
	}
}
