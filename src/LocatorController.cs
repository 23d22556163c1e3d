/*
 * Finds the table-of-contents files of a project that link to a given file, then opens them. The
 * command handler picks the URL from the argument or the active editor. During an update pass it
 * only sets Enabled. Otherwise it runs a progress dialog whose background task calls Locate, which
 * fills Result. No match shows a message, and several matches go to a selection dialog whose
 * chosen rows are each opened in an editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.CatapultTocLocatorKit
{
	public class LocatorController : ResponderController
	{
		private Editor       mEditor;
		private CatapultProject mProject;
		private IUrl         mUrl;  // url to find in tocs
		public  CatapultProject Project {
			get { return mProject; }
			set { mProject = value; }
		}
		public Editor Editor {
			get { return mEditor; }
		}
		public IUrl Url {
			get { return mUrl; }
		}
		/// <summary>
		/// Replaced as a whole by Locate, never cleared in place; OnFileLocateInTocCommand and the
		/// selection dialog read it after the search.
		/// </summary>
		private UrlList mResult = new UrlList();
		public  UrlList Result {
			get { return mResult; }
		}
		
		public LocatorController(CatapultProject p, Editor e) : base(e)
		{
			mProject = p;
			mEditor = e;
		}
		
		/// <summary>
		/// Reads mUrl, so the caller must set it first. Runs on the progress dialog's background
		/// thread through Compute. Result is assigned only at the end.
		/// </summary>
		public void Locate() {
			// collect all the tocs
			Editor re = mEditor.RootEditor;
			UrlList toc_urls = mProject.CollectTocs();
			UrlList urls = new UrlList();
			UrlList open_urls = new UrlList();
			foreach(Url url in toc_urls) {
				Editor ed = re.FindContainedEditor(url);
				// Contents files held by a text or XML editor are not asked here and stay out of
				// open_urls, so the second pass loads them from disk instead.
				if(ed != null && !ed.Opens("text") && !ed.Opens("xml")) {
					if(ed is ILinkContainer) {
						// Recorded even when no link matches, so the second pass does not search
						// this file again.
						open_urls.Add(url);
						string s = (ed as ILinkContainer).GetSelectionForLink(mUrl);
						if(s != null) {
							// The matched selection string rides on the URL object itself, which
							// is the same object held in toc_urls.
							url.Tag = s;
							urls.Add(url);
						}
					}
				}
			}
			// try toc files that are not open in the project
			foreach(Url url in toc_urls) {
				// Only closed files need loading here; a contents file already searched through its
				// open editor is skipped, so it is neither added twice nor matched from disk.
				if(open_urls.IndexOf(url) < 0) {
					CatapultTocFile tocf  = mProject.TryLoadToc(url);
					// Files that fail to load, or that load with an XML exception, are skipped
					// without any message.
					if(tocf != null && tocf.XmlLoadException == null) {
						string s = tocf.GetSelectionForLink(mUrl);
						if(s != null) {
							url.Tag = s;
							urls.Add(url);
						}
					}
				}
			}
			mResult = urls;
		}
		
		/// <summary>
		/// Returns false when the URL's extension is in the list; for example, a .flvar file
		/// disables the command.
		/// </summary>
		public bool CanLocateInToc(IUrl url) {
			return !url.HasExtensionIn("flprj;flaix;fltbx;flali;h;flfts;flixl;flrtb;flsfs;mcsyns;fllng;flcts;fldes;flexp;flimp;flimpdita;flimpxls;flimpfl;flimphtml;flglo;flrep;flskn;fltar;flbat;flvar;flmco");
		}
		
		public bool OnFileLocateInTocCommand(CommandContext cc)
		{
			// Without an IUrl argument, the active editor's URL is used, but only when that editor
			// belongs to this controller's root editor.
			IUrl url = cc.Argument as IUrl;
			if(url == null) {
				Editor ed = Editor.RootEditor.FindActiveContainedEditor();
				if(ed != null && ed.CurrentUrl != null && ed.RootEditor == mEditor) {
					url = ed.CurrentUrl;
				}
			}
			// The update pass only computes Enabled and writes the resolved URL back into the
			// argument; no search happens.
			if(cc.InUpdate) {
				cc.Enabled =
					url != null && 
					mProject != null &&
					!url.IsFolderPath &&
					CanLocateInToc(url);
				cc.Argument = url;
				return true;
			}
			// Must be set before the dialog starts, because Locate reads it on the background
			// thread.
			mUrl = url;
			using(LocateInTocProgressDialog pd = new LocateInTocProgressDialog())
			{
				pd.Computer = this;
				// A finished scan closes the dialog with No in OnBackgroundThreadFinished, so only
				// Cancel counts as the user aborting.
				if(pd.Run(mEditor) == DialogResult.Cancel) {
					cc.Aborted = true;
					return true;
				}
			}
			UrlList lu;
			// Zero matches show the file's UI string in a message and mark the command as failed.
			if(mResult.Count == 0) {
				string s = Branding.GetBrandedString(
					LocalizedStrings.Get(1, "{0}:\n\nCan't find the file in a TOC")
				);
				mEditor.UA.Format(s, mUrl.ToUIString());
				mEditor.UA.ConfirmOK();
				cc.Failed = true;
				return true;
			}
			else if(mResult.Count > 1) {
				// The result of Run is not checked; ResultUrls starts empty and is filled only in
				// OnAcceptInput, so lu holds just the accepted rows.
				using(LocateInTocSelectDialog sd = new LocateInTocSelectDialog()) {
					sd.Computer = this;
					sd.Run(mEditor);
					lu = sd.ResultUrls;
				}
			}
			else {
				lu = new UrlList();
				lu.Add(mResult[0]);
			}
			foreach(Url u in lu) {
				mEditor.RootEditor.OpenContainedEditor(u, true);
			}
			return true;
		}
		
		public bool OnCommand(CommandContext cc)
		{
			return
				cc.Command is FileLocateInTocCommand &&
				OnFileLocateInTocCommand(cc);
		}
		
	}
	
	
	/// <summary>
	/// Shows the scan's progress while Locate runs on a background thread; closing it with Cancel
	/// tells the command to abort.
	/// </summary>
	public class LocateInTocProgressDialog : AppKit.Dialog
	{
		private LocatorController mComputer;
		public  LocatorController Computer {
			get { return mComputer; }
			set { mComputer = value; }
		}
		
		private IContainer components;
		
		private ProgressBar mProgress;
		private Button mCancel;
		private TextBox mTextBox;
		
		public override TextBox LogBox {
			get { return mTextBox; }
		}
		public override ProgressBar ProgressBar {
			get { return mProgress; }
		}
		
		public LocateInTocProgressDialog()
		{
			InitializeComponent();
			
			EnableBackgroundThread = true;
			EnableWhileBackgroundThreadRunningTimer = true;
			
			DelayVisibility = true;
			
			DelayedVisibility = 700;
			
			LogBox.Text = LocalizedStrings.Get(2, "Scanning TOC file(s)...");
			// The bar only cycles as an activity indicator, so Maximum sets the length of one
			// cycle rather than real progress.
			mProgress.Maximum = 10;
		}
		
		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			mCancel.Text = SharedStrings.DialogCancel;
			this.Text = LocalizedStrings.Get(3, "Scanning TOC(s)...");
		}
		
		/// <summary>
		/// Resets the bar and closes with No unless the user aborted; the caller compares the
		/// result only against Cancel.
		/// </summary>
		protected override void OnBackgroundThreadFinished(EventArgs e)
		{
			SetProgress(0, 0);
			if(Aborted == false)
			{
				CloseDialog(DialogResult.No);
			}
		}
		
		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}
		
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}
		
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnDoBackgroundThreadTask(EventArgs e)
		{
			Compute();
		}
		
		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}
		
		protected override void OnWhileBackgroundThreadRunning()
		{
			// Each timer tick adds one and wraps past Maximum; for example, 10 becomes 11, which
			// exceeds 10 and becomes 0.
			int v = mProgress.Value;
			v++;
			if(v > mProgress.Maximum) {
				v = 0;
			}
			mProgress.Value = v;
			mProgress.Update();
		}
		
		protected void Compute()
		{
			// The controller uses an ExecContext built on this dialog only while Locate runs, then
			// gets a new default one.
			mComputer.ExecContext = new ExecContext(this);
			mComputer.Locate();
			mComputer.ExecContext = new ExecContext();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary> 
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		
		/// <summary>
		/// Required method for Designer support 
		/// </summary>
		private void InitializeComponent()
		{
			this.mProgress = new System.Windows.Forms.ProgressBar();
			this.mCancel = new System.Windows.Forms.Button();
			this.mTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mProgress
			// 
			this.mProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mProgress.Location = new System.Drawing.Point(12, 83);
			this.mProgress.Name = "mProgress";
			this.mProgress.Size = new System.Drawing.Size(159, 21);
			this.mProgress.TabIndex = 7;
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(260, 83);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 9;
			this.mCancel.Text = "Cancel";
			// 
			// mTextBox
			// 
			this.mTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mTextBox.AutoSize = false;
			this.mTextBox.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.mTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mTextBox.Location = new System.Drawing.Point(12, 12);
			this.mTextBox.Multiline = true;
			this.mTextBox.Name = "mTextBox";
			this.mTextBox.ReadOnly = true;
			this.mTextBox.Size = new System.Drawing.Size(325, 52);
			this.mTextBox.TabIndex = 14;
			//
			// LocateInTocProgressDialog
			//
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(351, 116);
			this.Controls.Add(this.mTextBox);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mProgress);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(289, 133);
			this.Name = "LocateInTocProgressDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Scanning TOC(s)...";
			this.ResumeLayout(false);
		}
		#endregion
		
	}
	
	
	// dialog where files are listed in a table in case we have more than one TOC
	public class LocateInTocSelectDialog : AppKit.Dialog
	{
		private LocatorController mComputer;
		public  LocatorController Computer {
			get { return mComputer; }
			set { mComputer = value; }
		}
		
		private IContainer components;
		
		private Label label1;
		private DataGridView mTable;
		private TextBox mFile;
		private Button mOK;
		private Button mCancel;
		
		/// <summary>
		/// Holds the URLs of the rows the user accepted; the command opens each of them.
		/// </summary>
		private UrlList mResultUrls = new UrlList();
		public  UrlList ResultUrls {
			get { return mResultUrls; }
		}
		
		public LocateInTocSelectDialog()
		{
			InitializeComponent();
		}
		
		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			label1.Text = LocalizedStrings.Get(6, "Found more than one TOC linking to:");
			mOK.Text = LocalizedStrings.Get(8, "Open");
			mCancel.Text = SharedStrings.DialogCancel;
		}
		
		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}
		
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			
			string s = Branding.GetBrandedString(
				LocalizedStrings.Get(6, "Found more than one TOC linking to:")
			);
			label1.Text = s;
			
			mTable.Rows.Clear();
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// FullRowSelect makes SelectedRows match whole rows, which is what OnAcceptInput
			// reads.
			mTable.CellDoubleClick += new DataGridViewCellEventHandler(this.AcceptOnDoubleClick);
			
			mTable.BackgroundColor = Color.White;
			mTable.BorderStyle = BorderStyle.Fixed3D;
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows =false;
			mTable.AllowUserToOrderColumns = false;
			mTable.AllowUserToResizeColumns = true;
			mTable.AllowUserToResizeRows = false;
			mTable.RowHeadersVisible = false;
			
			DataGridViewTextBoxColumn IDC_FILE = new DataGridViewTextBoxColumn();
			IDC_FILE.Name = "File";
			IDC_FILE.HeaderText = LocalizedStrings.Get(4, "File");
			IDC_FILE.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			IDC_FILE.ReadOnly = true;
			IDC_FILE.MinimumWidth = DpiScaleHelper.GetScaledIntX(100);
			mTable.Columns.Add(IDC_FILE);
			
			DataGridViewTextBoxColumn IDC_PATH = new DataGridViewTextBoxColumn();
			IDC_PATH.Name = "Path";
			IDC_PATH.HeaderText = LocalizedStrings.Get(5, "Path");
			IDC_PATH.ReadOnly = true;
			IDC_PATH.Resizable = DataGridViewTriState.True;
			IDC_PATH.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			mTable.Columns.Add(IDC_PATH);
			
			// Rows are filled only outside PreviewMode, since mComputer supplies the data.
			if(!PreviewMode) {
				mFile.Text = mComputer.Url.ToUIString();
				// Sorts the controller's own list in place, so its order changes for every later
				// reader.
				mComputer.Result.Sort();
				foreach(Url u in mComputer.Result) {
					DataGridViewRow row = base.AddRow(mTable,
						u.Name,
						u.ToFolder().ToString()
					);
					// The row keeps its Url in Tag, and OnAcceptInput reads it back from there.
					row.Tag = u;
				}
			}
		}
		
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnAcceptInput(EventArgs e)
		{
			// Cleared first so that a repeated accept does not duplicate entries; rows without a
			// Url tag are skipped.
			mResultUrls.Clear();
			foreach(DataGridViewRow row in mTable.SelectedRows) {
				Url u = row.Tag as Url;
				if(u != null) {
					mResultUrls.Add(u);
				}
			}
			base.OnAcceptInput(e);
		}
		
		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary> 
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		
		/// <summary>
		/// Required method for Designer support 
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.mTable = new TELTATRO.AppKit.DataGridViewEx();
			this.mFile = new System.Windows.Forms.TextBox();
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(181, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Found more than one TOC linking to:";
			// 
			// mTable
			// 
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mTable.Location = new System.Drawing.Point(15, 52);
			this.mTable.Name = "mTable";
			this.mTable.Size = new System.Drawing.Size(396, 169);
			this.mTable.TabIndex = 2;
			// 
			// mFile
			// 
			this.mFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mFile.BackColor = System.Drawing.SystemColors.Info;
			this.mFile.Location = new System.Drawing.Point(15, 26);
			this.mFile.Name = "mFile";
			this.mFile.ReadOnly = true;
			this.mFile.Size = new System.Drawing.Size(396, 20);
			this.mFile.TabIndex = 1;
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(258, 234);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 3;
			this.mOK.Text = "Open";
			this.mOK.UseVisualStyleBackColor = true;
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(339, 234);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 4;
			this.mCancel.Text = "Cancel";
			this.mCancel.UseVisualStyleBackColor = true;
			// 
			// LocateInTocSelectDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.MinimumSize = new System.Drawing.Size(221, 231);
			this.ClientSize = new System.Drawing.Size(426, 269);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mFile);
			this.Controls.Add(this.mTable);
			this.Controls.Add(this.label1);
			this.Name = "LocateInTocSelectDialog";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
	}
	
}
