// Stand-in for the host application's dialog base in TELTATRO.AppKit, which can't be had here:
// only the members that the add-on's dialogs, the example and the tests call.
using System;
using System.Threading;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A modal dialog with localized strings, an optional background task, and accept and cancel.
	/// </summary>
	public class Dialog : Form
	{
		private Thread mThread;
		private System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer();
		
		private bool mEnableBackgroundThread;
		public  bool EnableBackgroundThread {
			get { return mEnableBackgroundThread; }
			set { mEnableBackgroundThread = value; }
		}
		private bool mEnableWhileBackgroundThreadRunningTimer;
		public  bool EnableWhileBackgroundThreadRunningTimer {
			get { return mEnableWhileBackgroundThreadRunningTimer; }
			set { mEnableWhileBackgroundThreadRunningTimer = value; }
		}
		private bool mDelayVisibility;
		public  bool DelayVisibility {
			get { return mDelayVisibility; }
			set { mDelayVisibility = value; }
		}
		private int mDelayedVisibility;
		public  int DelayedVisibility {
			get { return mDelayedVisibility; }
			set { mDelayedVisibility = value; }
		}
		private bool mAborted;
		public  bool Aborted {
			get { return mAborted; }
		}
		public bool PreviewMode {
			get { return false; }
		}
		public virtual TextBox LogBox {
			get { return null; }
		}
		public virtual ProgressBar ProgressBar {
			get { return null; }
		}
		
		public Dialog()
		{
			mTimer.Interval = 100;
			mTimer.Tick += new EventHandler(this.OnTimerTick);
		}
		
		public DialogResult Run(Editor owner)
		{
			return ShowDialog();
		}
		
		public void CloseDialog(DialogResult result)
		{
			DialogResult = result;
		}
		
		public void SetProgress(int value, int maximum)
		{
			if(ProgressBar != null) {
				ProgressBar.Maximum = maximum;
				ProgressBar.Value = value;
			}
		}
		
		protected DataGridViewRow AddRow(DataGridView grid, params object[] values)
		{
			return grid.Rows[grid.Rows.Add(values)];
		}
		
		public virtual void InitLocalizedStrings()
		{
		}
		
		protected virtual void OnDialogInit(EventArgs e)
		{
		}
		
		protected virtual void OnDialogVisible(EventArgs e)
		{
		}
		
		protected virtual void OnDoBackgroundThreadTask(EventArgs e)
		{
		}
		
		protected virtual void OnWhileBackgroundThreadRunning()
		{
		}
		
		protected virtual void OnBackgroundThreadFinished(EventArgs e)
		{
		}
		
		// true when the click was handled
		protected virtual bool OnControlClicked(Control c)
		{
			return false;
		}
		
		protected virtual void OnUpdateUI(Control c)
		{
		}
		
		protected virtual void OnAcceptInput(EventArgs e)
		{
			CloseDialog(DialogResult.OK);
		}
		
		protected void AcceptOnDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex >= 0) {
				OnAcceptInput(e);
			}
		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			foreach(Control c in Controls) {
				if(c is Button) {
					c.Click += new EventHandler(this.OnButtonClick);
				}
			}
			InitLocalizedStrings();
			OnDialogInit(e);
		}
		
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			OnDialogVisible(e);
			if(EnableBackgroundThread) {
				mThread = new Thread(() => OnDoBackgroundThreadTask(e));
				mThread.IsBackground = true;
				mThread.Start();
				mTimer.Start();
			}
		}
		
		// Cancel, Esc or the close box: the background task is stopped and nothing reaches the
		// dialog afterwards.
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if(DialogResult == DialogResult.Cancel || DialogResult == DialogResult.None) {
				mAborted = true;
				mTimer.Stop();
				if(mThread != null && mThread.IsAlive) {
					mThread.Abort();
					mThread.Join();
				}
			}
			base.OnFormClosing(e);
		}
		
		private void OnButtonClick(object sender, EventArgs e)
		{
			Control c = sender as Control;
			if(!OnControlClicked(c) && c == AcceptButton) {
				OnAcceptInput(e);
			}
			OnUpdateUI(c);
		}
		
		private void OnTimerTick(object sender, EventArgs e)
		{
			if(mThread.IsAlive) {
				if(EnableWhileBackgroundThreadRunningTimer) {
					OnWhileBackgroundThreadRunning();
				}
			}
			else {
				mTimer.Stop();
				OnBackgroundThreadFinished(e);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing) {
				mTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
	
}
