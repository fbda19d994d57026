/*
 * Runs a timed mental-arithmetic drill window: the start button fills 40 problems for the chosen
 * level and mode (multiplication, division or a column of numbers to add), a one-second timer runs
 * a 180-step progress bar, and typed digits are checked against the stored answers on Enter. The
 * problem arrays nlistQ, listQ, ansQ and flagQ are shared by the generators, the key handler and
 * the painter, with count selecting the problem shown. When the bar fills or stop is pressed,
 * timerStop re-enables the controls and, for levels 0 to 2, inserts the score into a top-five
 * table per level and mode. That table and the practice patterns are read from record.dat on load
 * and written back on closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Media;// Systemの名前空間、コンパイル時にシステムドメインで参照するdll

namespace Cyrato
{
	/// <summary>
	/// Form1 の概要の説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{

		/// <summary>
		/// Top-five record table indexed [level, mode, rank]; rank 0 is the best, and dateTime
		/// holds when the matching pointMax entry was set.
		/// </summary>
		DateTime[,,] dateTime=new DateTime[3,3,5];
		/// <summary>
		/// Scores stay sorted from highest at rank 0 downward, because timerStop only inserts by
		/// shifting lower ranks down.
		/// </summary>
		int[,,] pointMax=new int[3,3,5];

		/// <summary>
		/// Practice pattern per mode, used when level is 3. For modes 0 and 1 the first four values
		/// mean the same as a kakezanPat or warizanPat row; for mode 2 all five mean the same as a
		/// mitoriPat row. These values are also saved to and loaded from record.dat.
		/// </summary>
		public int[,] renshuPat=new int[,]{{2,1,0,0,0},{1,2,0,0,0},{3,2,0,0,0}};
		/// <summary>
		/// Per level (0 to 2) and problem (0 to 39): digits of the first factor, digits of the
		/// second, then the power of ten each factor is scaled by. For example {2,2,-2,-1} can give
		/// 0.47 × 3.5, whose answer 1.645 passes through floor3 unchanged.
		/// </summary>
		public int[,,] kakezanPat=new int[,,]{
			// 初級かけ算
			{{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},
			 {2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},
			 {2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},
			 {2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},
			 {2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},
			 {2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},{2,1,0,0},
			 {3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},
			 {3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0}},
			// 中級かけ算
			{{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},
			 {3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},
			 {3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},
			 {3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},
			 {2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},
			 {2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},
			 {3,2,0,0},{3,2,0,0},{2,3,0,0},{3,2,0,0},{2,3,0,0},
			 {2,3,0,0},{3,2,0,0},{2,3,0,0},{3,2,0,0},{2,3,0,0}},
			// 上級かけ算
			{{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},
			 {2,2,0,0},{2,2,0,0},{2,2,-2,-1},{2,2,0,0},{2,2,-1,0},
			 {3,2,0,0},{3,2,-2,-1},{2,2,0,1},{2,3,0,-3},{3,2,0,0},
			 {2,3,0,0},{3,2,-3,-2},{2,3,0,0},{2,2,1,0},{2,3,-2,-2},
			 {3,3,0,0},{4,2,-1,0},{3,2,0,1},{2,4,0,0},{2,3,-3,-3},
			 {2,3,1,0},{2,4,0,0},{3,3,-2,-2},{4,2,-3,0},{3,2,0,-3},
			 {4,3,0,0},{3,3,-4,0},{3,3,0,1},{3,4,-1,-4},{4,3,0,0},
			 {4,4,-2,-1},{3,5,0,0},{3,4,1,0},{5,3,0,0},{4,3,-4,-4}}
		};
		/// <summary>
		/// Per level and problem: digits of the divisor, digits of the quotient, then their powers
		/// of ten. The dividend is built as divisor × quotient, so every division comes out exact;
		/// {1,2,0,0} may give divisor 7 and quotient 38, shown as 266÷7.
		/// </summary>
		public int[,,] warizanPat=new int[,,]{
			// 初級わり算
			{{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},
			 {1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},
			 {1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},
			 {1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},
			 {1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},
			 {1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},{1,2,0,0},
			 {1,3,0,0},{1,3,0,0},{1,3,0,0},{1,3,0,0},{1,3,0,0},
			 {1,3,0,0},{1,3,0,0},{1,3,0,0},{1,3,0,0},{1,3,0,0}},
			// 中級わり算
			{{1,3,0,0},{3,1,0,0},{3,1,0,0},{1,3,0,0},{1,3,0,0},
			 {3,1,0,0},{1,3,0,0},{1,3,0,0},{3,1,0,0},{1,3,0,0},
			 {3,1,0,0},{1,3,0,0},{1,3,0,0},{1,3,0,0},{1,3,0,0},
			 {1,3,0,0},{3,1,0,0},{3,1,0,0},{3,1,0,0},{1,3,0,0},
			 {2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},
			 {2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},
			 {2,3,0,0},{2,3,0,0},{3,2,0,0},{2,3,0,0},{3,2,0,0},
			 {3,2,0,0},{2,3,0,0},{2,3,0,0},{3,2,0,0},{3,2,0,0}},
			// 上級わり算
			{{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},{2,2,0,0},
			 {2,2,0,0},{2,2,0,0},{2,2,-1,-1},{2,2,0,0},{2,2,-2,-1},
			 {2,3,0,0},{3,2,-1,-1},{2,3,0,0},{3,2,-2,-2},{2,3,0,0},
			 {3,2,0,0},{2,3,-2,-3},{3,2,0,0},{2,3,0,-3},{3,2,0,0},
			 {3,3,0,0},{2,4,0,0},{3,3,-2,0},{2,3,1,-4},{4,2,0,0},
			 {3,3,-2,-2},{2,4,0,0},{2,3,-3,-3},{3,2,0,1},{4,2,0,0},
			 {3,4,0,0},{4,2,0,-2},{3,4,0,-3},{2,4,-3,-2},{4,3,0,0},
			 {4,4,0,0},{3,5,-1,-3},{4,4,0,0},{5,2,0,-3},{4,4,0,0}}
		};
		/// <summary>
		/// Per level and problem: how many numbers to add, their base digit count, how many get one
		/// extra digit, how many get two extra digits, and how many are negated. For {8,3,3,3,3},
		/// eight 3-digit numbers are drawn, three grow to 4 digits, three others to 5 digits, and
		/// three are made negative.
		/// </summary>
		public int[,,] mitoriPat=new int[,,]{
			// 初級見取り
			{{3,1,2,0,0},{3,1,2,0,0},{3,1,2,0,0},{3,1,2,0,0},{3,1,2,0,0},
			 {3,1,2,0,0},{3,1,2,0,0},{3,1,2,0,0},{3,1,2,0,0},{3,1,2,0,0},
			 {3,2,0,0,0},{3,2,0,0,0},{3,2,0,0,0},{3,2,0,0,0},{3,2,0,0,0},
			 {3,2,0,0,0},{3,2,0,0,0},{3,2,0,0,0},{3,2,0,0,0},{3,2,0,0,0},
			 {4,1,3,0,0},{4,1,3,0,0},{4,1,3,0,0},{4,1,3,0,0},{4,1,3,0,0},
			 {4,1,3,0,0},{4,1,3,0,0},{4,1,3,0,0},{4,1,3,0,0},{4,1,3,0,0},
			 {4,2,0,0,0},{4,2,0,0,0},{4,2,0,0,0},{4,2,0,0,0},{4,2,0,0,0},
			 {4,2,0,0,0},{4,2,0,0,0},{4,2,0,0,0},{4,2,0,0,0},{4,2,0,0,0}},
			// 中級見取り、４の位プラス
			{{4,2,3,0,0},{4,2,3,0,0},{4,2,3,0,0},{4,2,3,0,0},{4,2,3,0,0},
			 {4,2,3,0,0},{4,2,3,0,0},{4,2,3,0,0},{4,2,3,0,0},{4,2,3,0,0},
			 {4,3,0,0,0},{4,3,0,0,0},{4,3,0,0,0},{4,3,0,0,0},{4,3,0,0,0},
			 {4,3,0,0,0},{4,3,0,0,0},{4,3,0,0,0},{4,3,0,0,0},{4,3,0,0,0},
			 {5,2,3,0,0},{5,2,3,0,0},{5,2,3,0,0},{5,2,3,0,0},{5,2,3,0,0},
			 {5,2,3,0,0},{5,2,3,0,0},{5,2,3,0,0},{5,2,3,0,0},{5,2,3,0,0},
			 {5,3,0,0,0},{5,3,0,0,0},{5,3,0,0,0},{5,3,0,0,0},{5,3,0,0,0},
			 {5,3,0,0,2},{5,3,0,0,0},{5,3,0,0,2},{5,3,0,0,0},{5,3,0,0,0}},
			// 上級見取り、マイナス追加
			{{5,3,0,0,0},{5,3,0,0,2},{5,3,0,0,0},{5,3,0,0,2},{5,3,0,0,0},
			 {5,3,0,0,2},{5,3,0,0,0},{5,3,0,0,2},{5,3,2,0,0},{5,3,2,0,0},
			 {5,3,2,0,2},{5,3,2,0,0},{5,3,2,0,2},{5,3,2,0,0},{5,3,2,0,0},
			 {6,3,2,0,0},{6,3,2,0,2},{6,3,2,0,0},{6,3,2,0,2},{6,3,2,0,0},
			 {6,3,3,0,0},{6,3,3,0,0},{6,3,3,0,2},{6,3,3,0,0},{6,3,3,0,2},
			 {7,3,3,0,0},{7,3,3,0,3},{7,3,3,0,0},{7,3,3,0,3},{7,3,3,0,0},
			 {8,3,4,0,0},{8,3,4,0,3},{8,3,4,0,0},{8,3,4,0,3},{8,3,4,0,0},
			 {8,3,3,3,0},{8,3,3,3,3},{8,3,3,3,0},{8,3,3,3,0},{8,3,3,3,3}}
		};

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.ToolStripComboBox toolStripComboBox2;
		private System.Windows.Forms.ToolStripButton toolStripButton3;

		/// <summary>
		/// Number of terms per problem; 0 means no problem set is loaded, which makes
		/// pictureBox1_Paint show the record table instead.
		/// </summary>
		int[] nlistQ;
		/// <summary>
		/// Terms of each problem, up to 10; modes 0 and 1 use only columns 0 and 1 (the factors, or
		/// dividend and divisor).
		/// </summary>
		decimal[,] listQ;
		decimal[] ansQ;
		/// <summary>
		/// Set once a problem is answered correctly, so it scores only the first time and is drawn
		/// with its answer circled.
		/// </summary>
		bool[] flagQ;
		int point;
		/// <summary>
		/// Digits and dots typed for the current problem; cleared on Enter, on moving between
		/// problems and on start.
		/// </summary>
		string input;
		System.Random rnd;
		int count;
		/// <summary>
		/// Combo box index: 0 to 2 are graded levels, 3 is practice, which uses renshuPat and keeps
		/// no records.
		/// </summary>
		int level;
		int mode;

		/// <summary>
		/// Sounds for start, correct answer, wrong answer, session end and new best score, loaded
		/// in Form1_Load from WAV files beside the executable.
		/// </summary>
		System.Media.SoundPlayer hajime;
		System.Media.SoundPlayer seikai;
		System.Media.SoundPlayer zannen;
		System.Media.SoundPlayer shuryo;
		System.Media.SoundPlayer kiroku;

		public Form1()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Allocated here because setting SelectedIndex in Form1_Load raises the combo
			// handlers, which clear nlistQ, and painting reads it before any problem set exists.
			nlistQ=new int[40];
			listQ=new decimal[40,10];
			ansQ=new decimal[40];
			flagQ=new bool[40];
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components!=null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void Form1_Load(object sender, System.EventArgs e)
		{
			// レベルセット
			toolStripComboBox1.Items.Add("初級");
			toolStripComboBox1.Items.Add("中級");
			toolStripComboBox1.Items.Add("上級");
			toolStripComboBox1.Items.Add("練習");
			// Setting the index raises toolStripComboBox1_SelectedIndexChanged, which sets level.
			toolStripComboBox1.SelectedIndex=0;
			// モードセット
			toolStripComboBox2.Items.Add("かけ算");
			toolStripComboBox2.Items.Add("わり算");
			toolStripComboBox2.Items.Add("見取り");
			toolStripComboBox2.SelectedIndex=0;
			// 入力できるように、KeyPreview（キー入力を受け付ける）をセット
			KeyPreview=true;

			// チャイム音声データの読み込み
			string fn=System.AppDomain.CurrentDomain.BaseDirectory;
			hajime=new System.Media.SoundPlayer(fn+"\\Hajime.wav");
			seikai=new System.Media.SoundPlayer(fn+"\\Seikai.wav");
			zannen=new System.Media.SoundPlayer(fn+"\\Zannen.wav");
			shuryo=new System.Media.SoundPlayer(fn+"\\Shuryo.wav");
			kiroku=new System.Media.SoundPlayer(fn+"\\Kiroku.wav");

			string sWizeFolder=Application.LocalUserAppDataPath;
			string sWizeFile=sWizeFolder+"\\record.dat";
			// The file holds 45 date/score line pairs in [level, mode, rank] order, then 15
			// renshuPat values; without it the records start empty and renshuPat keeps its
			// built-in values.
			if (System.IO.File.Exists(sWizeFile)) {
				System.IO.StreamReader sr=new 
					System.IO.StreamReader(sWizeFile,
					System.Text.Encoding.GetEncoding("shift_jis"));
				for (int k=0; k<3; k++) {
					for (int l=0; l<3; l++) {
						for (int m=0; m<5; m++) {
							// A date that fails to parse is left as DateTime.MinValue, while a
							// malformed score line makes int.Parse throw.
							DateTime.TryParse(sr.ReadLine(),out dateTime[k,l,m]);
							pointMax[k,l,m]=int.Parse(sr.ReadLine());
						}
					}
				}
				for (int k=0; k<3; k++) {
					for (int l=0; l<5; l++) {
						renshuPat[k,l]=int.Parse(sr.ReadLine());
					}
				}
				sr.Close();
			} else {
				for (int k=0; k<3; k++) {
					for (int l=0; l<3; l++) {
						for (int m=0; m<5; m++) {
							dateTime[k,l,m]=DateTime.MinValue;
							pointMax[k,l,m]=0;
						}
					}
				}
			}
		}


		private void Form1_FormClosing(object sender, 
			System.Windows.Forms.FormClosingEventArgs e)
		{
			string sWizeFolder=Application.LocalUserAppDataPath;
			string sWizeFile=sWizeFolder+"\\record.dat";
			// Overwrites record.dat on every close, with the same Shift_JIS encoding the loader
			// reads.
			System.IO.StreamWriter sw=new 
				System.IO.StreamWriter(sWizeFile,false,
				System.Text.Encoding.GetEncoding("shift_jis"));
			// Written in the same order Form1_Load reads it; the date uses the current culture's
			// format, and DateTime.TryParse reads it back.
			for (int k=0; k<3; k++) {
				for (int l=0; l<3; l++) {
					for (int m=0; m<5; m++) {
						sw.WriteLine(dateTime[k,l,m]);
						sw.WriteLine(pointMax[k,l,m]);
					}
				}
			}
			for (int k=0; k<3; k++) {
				for (int l=0; l<5; l++) {
					sw.WriteLine(renshuPat[k,l]);
				}
			}
			sw.Close();
		}


		private void Form1_Paint(object sender, 
			System.Windows.Forms.PaintEventArgs e)
		{
		}

		#region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナサポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripComboBox2 = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 26);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(384, 396);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.Location = new System.Drawing.Point(0, 422);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(384, 20);
			this.progressBar1.TabIndex = 13;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox1,
            this.toolStripComboBox2,
            this.toolStripButton3,
            this.toolStripButton1,
            this.toolStripButton2});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(384, 26);
			this.toolStrip1.TabIndex = 14;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripComboBox1
			// 
			this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolStripComboBox1.Name = "toolStripComboBox1";
			this.toolStripComboBox1.Size = new System.Drawing.Size(80, 26);
			this.toolStripComboBox1.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox1_SelectedIndexChanged);
			// 
			// toolStripComboBox2
			// 
			this.toolStripComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolStripComboBox2.Name = "toolStripComboBox2";
			this.toolStripComboBox2.Size = new System.Drawing.Size(80, 26);
			this.toolStripComboBox2.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox2_SelectedIndexChanged);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new System.Drawing.Size(23, 23);
			this.toolStripButton3.Text = "toolStripButton3";
			this.toolStripButton3.ToolTipText = "練習設定";
			this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(23, 23);
			this.toolStripButton1.Text = "toolStripButton1";
			this.toolStripButton1.ToolTipText = "スタート";
			this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Enabled = false;
			this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(23, 23);
			this.toolStripButton2.Text = "toolStripButton2";
			this.toolStripButton2.ToolTipText = "ストップ";
			this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 442);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.Text = "はな暗算トレーナー";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form1_KeyPress);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}

		//----------------------------------------------------------------
		// 指定した桁数の乱数を求める
		//----------------------------------------------------------------

		int genNum(int digit)
		{
			// Draws from [10^(digit-1), 10^digit), so the result has exactly digit digits; the
			// loop rejects values below 2, which only matters for one digit, where the range
			// becomes 2 to 9.
			int min=(int)Math.Pow(10,digit-1);
			int max=(int)Math.Pow(10,digit);
			int num=0;
			while (num<2) {
				num=rnd.Next(min,max);
			}
			return num;
		}
		//----------------------------------------------------------------
		// 小数点位置を求める
		//----------------------------------------------------------------
		decimal dotAdd(int num,int dot)
		{
			// Shifts the decimal point: dot -2 turns 47 into 0.47, dot 1 turns 47 into 470, and
			// dot 0 leaves it unchanged.
			return num*(decimal)Math.Pow(10,dot);
		}
		decimal floor3(decimal ans)
		{
			// Keeps three decimals by rounding down: 1.23456 becomes 1234.56, floors to 1234, then
			// 1.234.
			return Math.Floor(ans*1000)/1000;
		}
		//----------------------------------------------------------------
		// かけ算乱数生成
		//----------------------------------------------------------------
		void Kakezan()
		{
			// Each problem has two terms; graded levels read that problem's row of kakezanPat,
			// while practice reads the single renshuPat row for the mode, so all 40 practice
			// problems share one shape.
			for (int i=0; i<40; i++) {
				nlistQ[i]=2;
				if (level<3) {
					listQ[i,0]=dotAdd(genNum(kakezanPat[level,i,0]),kakezanPat[level,i,2]);
					listQ[i,1]=dotAdd(genNum(kakezanPat[level,i,1]),kakezanPat[level,i,3]);
				} else {
					listQ[i,0]=dotAdd(genNum(renshuPat[mode,0]),renshuPat[mode,2]);
					listQ[i,1]=dotAdd(genNum(renshuPat[mode,1]),renshuPat[mode,3]);
				}
				// The answer is truncated to three decimals, so a product such as 0.0625 must be
				// typed as 0.062.
				ansQ[i]=floor3(listQ[i,0]*listQ[i,1]);
				flagQ[i]=false;
			}
		}
		void Warizan() 
		{
			for (int i=0; i<40; i++) {
				nlistQ[i]=2;
				if (level<3) {
					// Column 1 holds the divisor and ansQ the quotient; column 0, the dividend, is
					// their product, computed afterwards.
					listQ[i,1]=dotAdd(genNum(warizanPat[level,i,0]),warizanPat[level,i,2]);
					ansQ[i]=dotAdd(genNum(warizanPat[level,i,1]),warizanPat[level,i,3]);
				} else {
					listQ[i,1]=dotAdd(genNum(renshuPat[mode,0]),renshuPat[mode,2]);
					ansQ[i]=dotAdd(genNum(renshuPat[mode,1]),renshuPat[mode,3]);
				}
				listQ[i,0]=listQ[i,1]*ansQ[i];
				flagQ[i]=false;
			}
		}
		/// <summary>
		/// Starts problem id over with num plain numbers of the given digit count, replacing terms
		/// from any earlier attempt; unlike genNum, a single digit may be 1 here.
		/// </summary>
		void genList(int id,int num,int digit)
		{
			int min=(int)Math.Pow(10,digit-1);
			int max=(int)Math.Pow(10,digit);
			nlistQ[id]=num;
			for (int n=0; n<nlistQ[id]; n++) {
				listQ[id,n]=rnd.Next(min,max);
			}
		}
		void digit1Add(int id,int num,int digit)
		{
			// Appends one random digit to num distinct terms still at the base width, so 47
			// becomes 470 to 479; an extended term is past max and is never picked again. The loop
			// ends only after num terms are extended, so num must not exceed the terms still at
			// base width.
			if (num<=0) return;
			int min=(int)Math.Pow(10,digit-1);
			int max=(int)Math.Pow(10,digit);
			while (num>0) {
				int n=rnd.Next(0,nlistQ[id]);
				if (listQ[id,n]>=min && listQ[id,n]<max) {
					listQ[id,n]=10*listQ[id,n]+rnd.Next(0,10);
					num-=1;
				}
			}
		}
		void digit2Add(int id,int num,int digit)
		{
			// Works like digit1Add but appends two digits (47 becomes 4700 to 4799); terms already
			// lengthened by digit1Add are out of range and skipped, so both counts together must
			// fit in the term count.
			if (num<=0) return;
			int min=(int)Math.Pow(10,digit-1);
			int max=(int)Math.Pow(10,digit);
			while (num>0) {
				int n=rnd.Next(0,nlistQ[id]);
				if (listQ[id,n]>=min && listQ[id,n]<max) {
					listQ[id,n]=100*listQ[id,n]+rnd.Next(0,100);
					num-=1;
				}
			}
		}
		void minusAdd(int id,int num)
		{
			// Negates num distinct terms chosen at random among those still positive, so num must
			// not exceed the term count.
			if (num<=0) return;
			while (num>0) {
				int n=rnd.Next(0,nlistQ[id]);
				if (listQ[id,n]>0) {
					listQ[id,n]*=-1;
					num-=1;
				}
			}
		}
		void Mitori() 
		{
			for (int i=0; i<40; i++) {
				decimal ans=0;
				// Regenerates the whole column until no running total drops below zero and the
				// final sum is positive; the inner loop stops with a negative ans as soon as a
				// prefix goes below zero, forcing a retry. For example 300, -450, 200 is rejected
				// at the second term although it sums to 50.
				while (ans<=0) {
					if (level<3) {
						genList(i,mitoriPat[level,i,0],mitoriPat[level,i,1]);
						digit1Add(i,mitoriPat[level,i,2],mitoriPat[level,i,1]);
						digit2Add(i,mitoriPat[level,i,3],mitoriPat[level,i,1]);
						minusAdd(i,mitoriPat[level,i,4]);
					} else {
						genList(i,renshuPat[mode,0],renshuPat[mode,1]);
						digit1Add(i,renshuPat[mode,2],renshuPat[mode,1]);
						digit2Add(i,renshuPat[mode,3],renshuPat[mode,1]);
						minusAdd(i,renshuPat[mode,4]);
					}
					ans=0;
					for (int n=0; n<nlistQ[i]; n++) {
						ans=ans+listQ[i,n];
						if (ans<0) break;
					}
				}
				ansQ[i]=ans;
				flagQ[i]=false;
			}
		}

		//----------------------------------------------------------------
		// タイマー関数
		//----------------------------------------------------------------
		void timerStop()
		{
			// Ends a session whether the bar filled or stop was pressed; the problem set stays
			// loaded, so it remains on screen afterwards.
			toolStripComboBox1.Enabled=true;
			toolStripComboBox2.Enabled=true;
			toolStripButton1.Enabled=true;
			toolStripButton2.Enabled=false;
			toolStripButton3.Enabled=true;
			progressBar1.Value=0;
			timer1.Enabled=false;
			// Practice keeps no records. kiroku plays only when the score beats the current best;
			// equalling it does not count.
			if (level<3) {
				if (point>pointMax[level,mode,0]) {
					kiroku.Play();
				} else {
					shuryo.Play();
				}
				// Finds the first rank the score strictly beats, shifts that rank and those below
				// down one place, dropping rank 4, and writes the score there. With 50,40,30,20,10
				// and a score of 35, rank 2 is chosen and the table becomes 50,40,35,30,20.
				for (int i=0; i<5; i++) {
					if (point>pointMax[level,mode,i]) {
						for (int j=3; j>=i; j--) {
							dateTime[level,mode,j+1]=dateTime[level,mode,j];
							pointMax[level,mode,j+1]=pointMax[level,mode,j];
						}
						dateTime[level,mode,i]=DateTime.Now;
						pointMax[level,mode,i]=point;
						break;
					}
				}
			} else {
				shuryo.Play();
			}
		}
		//----------------------------------------------------------------
		// タイマー関数
		//----------------------------------------------------------------
		void timer1_Tick(object sender, System.EventArgs e)
		{
			// At 1000 ms per tick, the 180 steps set by the start button make a three-minute
			// session.
			progressBar1.Value+=1;
			if (progressBar1.Value>=180) {
				timerStop();
			}
		}

		//----------------------------------------------------------------
		// キー処理関数
		//----------------------------------------------------------------
		private void Form1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e){
			// Digits, dot, backspace and Enter count only while the timer runs; KeyPreview lets
			// the form receive them ahead of the focused picture box.
			if ((e.KeyChar>='0' && e.KeyChar<='9') && timer1.Enabled) {
				input+=e.KeyChar;
				pictureBox1.Invalidate();
				e.Handled=true;
				return;
			}
			if (e.KeyChar=='.' && timer1.Enabled) {
				input+=e.KeyChar;
				pictureBox1.Invalidate();
				e.Handled=true;
				return;
			}
			if (e.KeyChar==8 && timer1.Enabled) {
				if (input.Length>0) {
					input=input.Remove(input.Length - 1);
					pictureBox1.Invalidate();
				}
				e.Handled=true;
				return;
			}
			if (e.KeyChar==13 && timer1.Enabled) {
				decimal value;
				// decimal equality ignores trailing zeros, so 1.50 matches 1.5; input that fails
				// to parse counts as wrong.
				if (input.Length>0 && decimal.TryParse(input,out value) && value==ansQ[count]) {
					// Only the first correct answer to a problem scores 5 points; a correct answer
					// moves to the next problem, wrapping from 39 to 0.
					if (!flagQ[count]) point+=5;
					flagQ[count]=true;
					seikai.Play();
					count+=1;
					if (count>=40) count=0;
				} else {
					zannen.Play();
				}
				// Input is cleared after every Enter, right or wrong.
				input="";
				pictureBox1.Invalidate();
				e.Handled=true;
				return;
			}
			// The + and - keys move between problems even when no session is running, wrapping at
			// both ends.
			if (e.KeyChar=='+') {
				count+=1;
				if (count>=40) count=0;
				input="";
				pictureBox1.Invalidate();
				e.Handled=true;
				return;
			}
			if (e.KeyChar=='-') {
				count-=1;
				if (count<0) count=39;
				input="";
				pictureBox1.Invalidate();
				e.Handled=true;
				return;
			}
		}

		//----------------------------------------------------------------
		// 描画関数
		//----------------------------------------------------------------
		private void pictureBox1_Paint(object sender, 
			System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			StringFormat sf=new StringFormat();
			sf.Alignment=StringAlignment.Far;
			sf.LineAlignment=StringAlignment.Near;
			int clw,clh;
			// With a problem set loaded, the problem, score and number are drawn; otherwise graded
			// levels show their top-five records and practice shows nothing.
			if (nlistQ[count]>0) {
				clw=pictureBox1.Width-10;
				clh=60;
				Font fnt=new Font("Arial",30,FontStyle.Italic);
				if(mode==0 || mode==1) {
					string ss;
					if (mode==0) {
						ss=listQ[count,0].ToString()+"×"+listQ[count,1].ToString()+"＝";
					} else {
						ss=listQ[count,0].ToString()+"÷"+listQ[count,1].ToString()+"＝";
					}
					// sf right-aligns text ending at x = clw, 10 pixels inside the right edge.
					g.DrawString(ss,fnt,Brushes.Black,clw, clh+40,sf);
					int clh2=clh+80;
					if (flagQ[count]) {
						g.DrawString(ansQ[count].ToString(),fnt,Brushes.Black,clw, clh2,sf);
						// A 200-pixel circle centred 100 pixels left of clw, at the answer's top
						// edge, marks the problem solved.
						g.DrawEllipse(Pens.Red,clw-200, clh2-100,200,200);
					} else {
						g.DrawString(input,fnt,Brushes.Red,clw, clh2,sf);
					}
				} else if(mode==2) {
					for (int n=0; n<nlistQ[count]; n++) {
						// Terms are stacked 32 pixels apart from y = 60; with 8 terms the last
						// sits at 284 and the rule at 8*32+60+8 = 324.
						g.DrawString(listQ[count,n].ToString(),fnt,Brushes.Black,clw, n*32+clh,sf);
					}
					int clh2=nlistQ[count]*32+clh+8;
					g.DrawLine(Pens.Black,100,clh2,clw,clh2);
					if (flagQ[count]) {
						g.DrawString(ansQ[count].ToString(),fnt,Brushes.Black,clw, clh2,sf);
						g.DrawEllipse(Pens.Red,clw-200, clh2-100,200,200);
					} else {
						g.DrawString(input,fnt,Brushes.Red,clw, clh2,sf);
					}
				}
				g.DrawString(point.ToString()+"点",fnt,Brushes.Black,clw, 0,sf);
				g.DrawString("("+(count+1).ToString()+")",fnt,Brushes.Black,0, clh);
				fnt.Dispose();
			} else {
				if (level<3) {
					Font fnt=new Font("Arial",24);
					g.DrawString("これまでの記録",fnt,Brushes.Black,0,0);
					for (int i=0; i<5; i++) {
						string s="("+(i+1).ToString()+") "+dateTime[level,mode,i].ToString();
						g.DrawString(s,fnt,Brushes.Black,0,60*i+48);
						string s2=pointMax[level,mode,i].ToString()+"点";
						g.DrawString(s2,fnt,Brushes.Black,pictureBox1.Width-10,60*i+78,sf);
					}
					fnt.Dispose();
				}
			}
			sf.Dispose();
		}
		//----------------------------------------------------------------
		// スタートボタン
		//----------------------------------------------------------------
		private void toolStripButton1_Click(object sender, System.EventArgs e)
		{
			// The generators read level and mode, which stay fixed during the session because the
			// combo boxes are disabled below until timerStop.
			rnd=new Random();
			count=0;
			if (mode==0) {
				Kakezan();
			} else if (mode==1) {
				Warizan();
			} else if (mode==2) {
				Mitori();
			}
			point=0;
			input="";
			pictureBox1.Focus();
			pictureBox1.Invalidate();
			progressBar1.Minimum=0;
			progressBar1.Maximum=180;
			progressBar1.Value=0;
			toolStripComboBox1.Enabled=false;
			toolStripComboBox2.Enabled=false;
			toolStripButton1.Enabled=false;
			toolStripButton2.Enabled=true;
			toolStripButton3.Enabled=false;
			timer1.Interval=1000;
			timer1.Enabled=true;
			hajime.Play();
		}

		//----------------------------------------------------------------
		// ストップボタン
		//----------------------------------------------------------------
		private void toolStripButton2_Click(object sender, System.EventArgs e)
		{
			timerStop();
		}

		//----------------------------------------------------------------
		// レベルを決める関数
		//----------------------------------------------------------------
		private void toolStripComboBox1_SelectedIndexChanged(
			object sender, System.EventArgs e)
		{
			// Clearing nlistQ drops the loaded problem set, so the picture box shows the records
			// for the new level.
			level=toolStripComboBox1.SelectedIndex;
			for (int i=0; i<40; i++) {
				nlistQ[i]=0;
			}
			pictureBox1.Invalidate();
		}
		//----------------------------------------------------------------
		// モードを決める関数
		//----------------------------------------------------------------
		private void toolStripComboBox2_SelectedIndexChanged(
			object sender, System.EventArgs e)
		{
			// Same reset as the level handler, so the records for the new mode are shown.
			mode=toolStripComboBox2.SelectedIndex;
			for (int i=0; i<40; i++) {
				nlistQ[i]=0;
			}
			pictureBox1.Invalidate();
		}

		//----------------------------------------------------------------
		// 設定ボタン
		//----------------------------------------------------------------
		private void toolStripButton3_Click(object sender, System.EventArgs e)
		{
			// Opens the practice settings modally with this form passed in; the button is disabled
			// while a session runs.
			Form2 f=new Form2(this);
			f.StartPosition=FormStartPosition.CenterParent;
			f.ShowDialog();
		}
	}
}
