/*
 * A debug tool window for the main form. It has a console tab and a settings tab. The console runs
 * typed script through eval in the main form's current browser document and logs the result with
 * WriteLine. The settings tab's check boxes, along with the window's location and size, are bound
 * to the shared Settings instance with OnPropertyChanged, so each change is stored at once. The
 * two text fields are loaded from Settings once and written back only from button handlers.
 * Setting DebugForm_Visible shows or hides the window.
 */
using System;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;
using System.IO;


namespace Jp.Zendebex.Client.ControlPanel {


	public class DebugForm: Form {


		/// <summary>
		/// Cached once in the constructor and appended after every logged message.
		/// </summary>
		private readonly string _newLine;
		/// <summary>
		/// Null when built through the parameterless constructor.
		/// </summary>
		private MainForm _mainForm;
		private IContainer components;
		private TabControl _tabControl;
		private TabPage _consoleTabPage;
		private TabPage _settingTabPage;
		private SplitContainer _consoleSplitContainer;
		private TextBox _consoleOutputTextBox;
		private TextBox _consoleInputTextBox;
		private Panel _consoleControlPanel;
		private Button _consoleEvaluateButton;
		private Button _consoleClearInputButton;
		private Button _consoleClearOutputButton;
		private GroupBox _webBrowserGroupBox;
		private CheckBox _webBrowserAllowWebBrowserDropCheckBox;
		private Button _webBrowserReleaseDefaultButton;
		private Button _webBrowserDebugDefaultButton;
		private CheckBox _webBrowserWebBrowserShortcutEnabledCheckBox;
		private CheckBox _webBrowserScriptErrorsSuppressedCheckBox;
		private CheckBox _webBrowserIsWebBrowserContextMenuEnabledCheckBox;
		private GroupBox _applicationGroupBox;
		private GroupBox _applicationInitialViewGroupBox;
		private GroupBox _applicationOfflineDocumentRootGroupBox;
		private Button _applicationOfflineDocumentRootBrowseButton;
		private TextBox _applicationOfflineDocumentRootTextBox;
		private TextBox _applicationInitialViewTextBox;
		private FolderBrowserDialog _folderBrowserDialog;
		private Button _applicationInitialViewSaveButton;


		/// <summary>
		/// InitializeComponent must run before the Initialize* methods, because they read and hook
		/// controls it creates.
		/// </summary>
		public DebugForm(MainForm mainForm) {
			_mainForm = mainForm;
			_newLine = Environment.NewLine;
			this.InitializeComponent();
			// With no main form (the parameterless constructor), the console, browser and
			// application handlers are never wired, so MainForm.WebBrowser is never dereferenced.
			if (mainForm != null) {
				this.InitializeConsole();
				this.InitializeWebBrowser();
				this.InitializeApplication();
			}
			// Only DebugForm_Visible is acted on, and it uses e.NewValue because this event fires
			// before the new value is stored.
			Settings.SettingChanging += delegate(object sender, SettingChangingEventArgs e) {
				if (!e.SettingName.StartsWith("DebugForm_")) {
					return;
				}
				switch (e.SettingName) {
					case ("DebugForm_Visible"):
						this.ShownOrHidden = (bool)e.NewValue;
						break;
				}
			};
			// The event above fires only on later changes, so the current value is applied once
			// here.
			this.ShownOrHidden = Settings.DebugForm_Visible;
		}


		/// <summary>
		/// Leaves every button handler unwired, so the form only lays out its controls.
		/// </summary>
		public DebugForm(): this(null) {}


		/// <summary>
		/// Returns the single Default instance, which is the same object the bindings in
		/// InitializeComponent use.
		/// </summary>
		internal Jp.Zendebex.Client.ControlPanel.Properties.Settings Settings {
			get {
				return Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default;
			}
		}


		public MainForm MainForm {
			get {
				return _mainForm;
			}
		}


		/// <summary>
		/// Write-only. It shows or hides the window but never writes DebugForm_Visible back.
		/// </summary>
		public bool ShownOrHidden {
			set {
				switch (value) {
					case (true):
						Show();
						break;
					default:
						Hide();
						break;
				}
			}
		}


		/// <summary>
		/// Write-only. Passing true turns on drop, context menu and shortcuts and turns off error
		/// suppression; false does the reverse. Each change reaches Settings through the check box
		/// bindings.
		/// </summary>
		public bool WebBrowserDebug {
			set {
				this._webBrowserAllowWebBrowserDropCheckBox.Checked = value;
				this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.Checked = value;
				// Inverted on purpose: debug shows script errors, release suppresses them. The
				// check boxes are bound with OnPropertyChanged, so each assignment writes its
				// setting at once.
				this._webBrowserScriptErrorsSuppressedCheckBox.Checked = !value;
				this._webBrowserWebBrowserShortcutEnabledCheckBox.Checked = value;
			}
		}


		/// <summary>
		/// Restores the last saved console input. The evaluate handler dereferences MainForm at
		/// click time, so it needs a non-null main form.
		/// </summary>
		protected virtual void InitializeConsole() {
			this._consoleInputTextBox.Text = Settings.DebugForm_ConsoleInputText;
			this._consoleEvaluateButton.Click += delegate(object sender, EventArgs e) {
				// The input is saved before the document check, so it survives even when
				// evaluation cannot run.
				Settings.DebugForm_ConsoleInputText = this._consoleInputTextBox.Text;
				HtmlDocument document = MainForm.WebBrowser.Document;
				if (document == null) {
					this.WriteLine("console error: document is null");
					return;
				}
				// A null result is logged as an empty line.
				object evaluate = document.InvokeScript("eval", new string[] {this._consoleInputTextBox.Text});
				if (evaluate == null) {
					this.WriteLine("");
				} else {
					// Collapse CRLF to LF first, then expand every LF to CRLF, so "a\r\nb\nc"
					// becomes "a\r\nb\r\nc" without producing "\r\r\n".
					this.WriteLine(evaluate.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n"));
				}
			};
			this._consoleClearOutputButton.Click += delegate(object sender, EventArgs e) {
				this._consoleOutputTextBox.Clear();
			};
			this._consoleClearInputButton.Click += delegate(object sender, EventArgs e) {
				this._consoleInputTextBox.Clear();
			};
		}


		/// <summary>
		/// Both buttons ask for OK first. Cancel leaves every check box and setting unchanged.
		/// </summary>
		protected virtual void InitializeWebBrowser() {
			this._webBrowserDebugDefaultButton.Click += delegate(object sender, EventArgs e) {
				DialogResult result = MessageBox.Show(this, "This action causes settings change to DEBUG default!", "Confirmation", MessageBoxButtons.OKCancel);
				if (result == DialogResult.OK) {
					this.WebBrowserDebug = true;
				}
			};
			this._webBrowserReleaseDefaultButton.Click += delegate(object sender, EventArgs e) {
				DialogResult result = MessageBox.Show(this, "This action causes settings change to RELEASE default!", "Confirmation", MessageBoxButtons.OKCancel);
				if (result == DialogResult.OK) {
					this.WebBrowserDebug = false;
				}
			};
		}


		/// <summary>
		/// Both text boxes are filled once here, so later setting changes made elsewhere are not
		/// shown.
		/// </summary>
		protected virtual void InitializeApplication() {
			this._applicationOfflineDocumentRootTextBox.Text = Settings.Application_OfflineDocumentRoot;
			this._applicationInitialViewTextBox.Text = Settings.Application_InitialView;
			this._applicationOfflineDocumentRootBrowseButton.Click += delegate(object sender, EventArgs e) {
				FolderBrowserDialog folderBrowserDialog = this._folderBrowserDialog;
				TextBox textBox = this._applicationOfflineDocumentRootTextBox;
				folderBrowserDialog.Description = "Select Offline Document Root";
				folderBrowserDialog.SelectedPath = textBox.Text;
				// A cancelled dialog leaves the text box and the setting untouched.
				if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK) {
					string s = folderBrowserDialog.SelectedPath;
					// The stored root always ends in a separator, e.g. "C:\docs" becomes
					// "C:\docs\"; a drive root like "C:\" is kept as is.
					if (!s.EndsWith(Path.DirectorySeparatorChar.ToString())) {
						s += Path.DirectorySeparatorChar;
					}
					textBox.Text = s;
					Settings.Application_OfflineDocumentRoot = s;
				}
			};
			// The initial view is stored only on Save, unlike the document root, which is stored
			// as soon as a folder is picked.
			this._applicationInitialViewSaveButton.Click += delegate(object sender, EventArgs e) {
				Settings.Application_InitialView = this._applicationInitialViewTextBox.Text;
			};
		}


		/// <summary>
		/// AppendText moves the caret to the end, so the newest line is the one scrolled into view.
		/// </summary>
		public void WriteLine(string message) {
			// Keeps appended output scrolled into view while the box lacks focus.
			this._consoleOutputTextBox.HideSelection = false;
			this._consoleOutputTextBox.AppendText(message + _newLine);
		}


		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// ControlBox is false, so the window has no close button; visibility follows
		/// DebugForm_Visible instead. Moving or resizing the window writes DebugForm_Location and
		/// DebugForm_Size straight into Settings through the bindings.
		/// </summary>
		private void InitializeComponent() {
            this._tabControl = new System.Windows.Forms.TabControl();
            this._consoleTabPage = new System.Windows.Forms.TabPage();
            this._consoleSplitContainer = new System.Windows.Forms.SplitContainer();
            this._consoleOutputTextBox = new System.Windows.Forms.TextBox();
            this._consoleInputTextBox = new System.Windows.Forms.TextBox();
            this._consoleControlPanel = new System.Windows.Forms.Panel();
            this._consoleClearInputButton = new System.Windows.Forms.Button();
            this._consoleClearOutputButton = new System.Windows.Forms.Button();
            this._consoleEvaluateButton = new System.Windows.Forms.Button();
            this._settingTabPage = new System.Windows.Forms.TabPage();
            this._applicationGroupBox = new System.Windows.Forms.GroupBox();
            this._applicationInitialViewGroupBox = new System.Windows.Forms.GroupBox();
            this._applicationInitialViewSaveButton = new System.Windows.Forms.Button();
            this._applicationInitialViewTextBox = new System.Windows.Forms.TextBox();
            this._applicationOfflineDocumentRootGroupBox = new System.Windows.Forms.GroupBox();
            this._applicationOfflineDocumentRootBrowseButton = new System.Windows.Forms.Button();
            this._applicationOfflineDocumentRootTextBox = new System.Windows.Forms.TextBox();
            this._webBrowserGroupBox = new System.Windows.Forms.GroupBox();
            this._webBrowserReleaseDefaultButton = new System.Windows.Forms.Button();
            this._webBrowserDebugDefaultButton = new System.Windows.Forms.Button();
            this._webBrowserWebBrowserShortcutEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this._webBrowserScriptErrorsSuppressedCheckBox = new System.Windows.Forms.CheckBox();
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this._webBrowserAllowWebBrowserDropCheckBox = new System.Windows.Forms.CheckBox();
            this._folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this._tabControl.SuspendLayout();
            this._consoleTabPage.SuspendLayout();
            this._consoleSplitContainer.Panel1.SuspendLayout();
            this._consoleSplitContainer.Panel2.SuspendLayout();
            this._consoleSplitContainer.SuspendLayout();
            this._consoleControlPanel.SuspendLayout();
            this._settingTabPage.SuspendLayout();
            this._applicationGroupBox.SuspendLayout();
            this._applicationInitialViewGroupBox.SuspendLayout();
            this._applicationOfflineDocumentRootGroupBox.SuspendLayout();
            this._webBrowserGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tabControl
            // 
            this._tabControl.Controls.Add(this._consoleTabPage);
            this._tabControl.Controls.Add(this._settingTabPage);
            this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tabControl.Location = new System.Drawing.Point(0, 0);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Size = new System.Drawing.Size(632, 453);
            this._tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this._tabControl.TabIndex = 0;
            // 
            // _consoleTabPage
            // 
            this._consoleTabPage.Controls.Add(this._consoleSplitContainer);
            this._consoleTabPage.Location = new System.Drawing.Point(4, 21);
            this._consoleTabPage.Name = "_consoleTabPage";
            this._consoleTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._consoleTabPage.Size = new System.Drawing.Size(624, 428);
            this._consoleTabPage.TabIndex = 0;
            this._consoleTabPage.Text = "Console";
            this._consoleTabPage.UseVisualStyleBackColor = true;
            // 
            // _consoleSplitContainer
            // 
            this._consoleSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._consoleSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this._consoleSplitContainer.Location = new System.Drawing.Point(3, 3);
            this._consoleSplitContainer.Name = "_consoleSplitContainer";
            this._consoleSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _consoleSplitContainer.Panel1
            // 
            this._consoleSplitContainer.Panel1.Controls.Add(this._consoleOutputTextBox);
            // 
            // _consoleSplitContainer.Panel2
            // 
            this._consoleSplitContainer.Panel2.Controls.Add(this._consoleInputTextBox);
            this._consoleSplitContainer.Panel2.Controls.Add(this._consoleControlPanel);
            this._consoleSplitContainer.Panel2MinSize = 120;
            this._consoleSplitContainer.Size = new System.Drawing.Size(618, 422);
            this._consoleSplitContainer.SplitterDistance = 280;
            this._consoleSplitContainer.TabIndex = 0;
            // 
            // _consoleOutputTextBox
            // 
            this._consoleOutputTextBox.BackColor = System.Drawing.SystemColors.Window;
            this._consoleOutputTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._consoleOutputTextBox.Location = new System.Drawing.Point(0, 0);
            this._consoleOutputTextBox.MaxLength = 0;
            this._consoleOutputTextBox.Multiline = true;
            this._consoleOutputTextBox.Name = "_consoleOutputTextBox";
            this._consoleOutputTextBox.ReadOnly = true;
            this._consoleOutputTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._consoleOutputTextBox.Size = new System.Drawing.Size(618, 280);
            this._consoleOutputTextBox.TabIndex = 0;
            this._consoleOutputTextBox.WordWrap = false;
            // 
            // _consoleInputTextBox
            // 
            this._consoleInputTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._consoleInputTextBox.Location = new System.Drawing.Point(0, 0);
            this._consoleInputTextBox.MaxLength = 0;
            this._consoleInputTextBox.Multiline = true;
            this._consoleInputTextBox.Name = "_consoleInputTextBox";
            this._consoleInputTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._consoleInputTextBox.Size = new System.Drawing.Size(618, 109);
            this._consoleInputTextBox.TabIndex = 1;
            this._consoleInputTextBox.WordWrap = false;
            // 
            // _consoleControlPanel
            // 
            this._consoleControlPanel.Controls.Add(this._consoleClearInputButton);
            this._consoleControlPanel.Controls.Add(this._consoleClearOutputButton);
            this._consoleControlPanel.Controls.Add(this._consoleEvaluateButton);
            this._consoleControlPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._consoleControlPanel.Location = new System.Drawing.Point(0, 109);
            this._consoleControlPanel.Name = "_consoleControlPanel";
            this._consoleControlPanel.Size = new System.Drawing.Size(618, 29);
            this._consoleControlPanel.TabIndex = 0;
            // 
            // _consoleClearInputButton
            // 
            this._consoleClearInputButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._consoleClearInputButton.Location = new System.Drawing.Point(518, 6);
            this._consoleClearInputButton.Name = "_consoleClearInputButton";
            this._consoleClearInputButton.Size = new System.Drawing.Size(100, 23);
            this._consoleClearInputButton.TabIndex = 2;
            this._consoleClearInputButton.Text = "Clear Input";
            this._consoleClearInputButton.UseVisualStyleBackColor = true;
            // 
            // _consoleClearOutputButton
            // 
            this._consoleClearOutputButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._consoleClearOutputButton.Location = new System.Drawing.Point(412, 6);
            this._consoleClearOutputButton.Name = "_consoleClearOutputButton";
            this._consoleClearOutputButton.Size = new System.Drawing.Size(100, 23);
            this._consoleClearOutputButton.TabIndex = 1;
            this._consoleClearOutputButton.Text = "Clear Log";
            this._consoleClearOutputButton.UseVisualStyleBackColor = true;
            // 
            // _consoleEvaluateButton
            // 
            this._consoleEvaluateButton.Location = new System.Drawing.Point(0, 6);
            this._consoleEvaluateButton.Name = "_consoleEvaluateButton";
            this._consoleEvaluateButton.Size = new System.Drawing.Size(100, 23);
            this._consoleEvaluateButton.TabIndex = 0;
            this._consoleEvaluateButton.Text = "Run Evaluate";
            this._consoleEvaluateButton.UseVisualStyleBackColor = true;
            // 
            // _settingTabPage
            // 
            this._settingTabPage.AutoScroll = true;
            this._settingTabPage.Controls.Add(this._applicationGroupBox);
            this._settingTabPage.Controls.Add(this._webBrowserGroupBox);
            this._settingTabPage.Location = new System.Drawing.Point(4, 21);
            this._settingTabPage.Name = "_settingTabPage";
            this._settingTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._settingTabPage.Size = new System.Drawing.Size(624, 428);
            this._settingTabPage.TabIndex = 1;
            this._settingTabPage.Text = "Setting";
            this._settingTabPage.UseVisualStyleBackColor = true;
            // 
            // _applicationGroupBox
            // 
            this._applicationGroupBox.Controls.Add(this._applicationInitialViewGroupBox);
            this._applicationGroupBox.Controls.Add(this._applicationOfflineDocumentRootGroupBox);
            this._applicationGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._applicationGroupBox.Location = new System.Drawing.Point(3, 136);
            this._applicationGroupBox.Name = "_applicationGroupBox";
            this._applicationGroupBox.Size = new System.Drawing.Size(618, 107);
            this._applicationGroupBox.TabIndex = 1;
            this._applicationGroupBox.TabStop = false;
            this._applicationGroupBox.Text = "Application";
            // 
            // _applicationInitialViewGroupBox
            // 
            this._applicationInitialViewGroupBox.Controls.Add(this._applicationInitialViewSaveButton);
            this._applicationInitialViewGroupBox.Controls.Add(this._applicationInitialViewTextBox);
            this._applicationInitialViewGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._applicationInitialViewGroupBox.Location = new System.Drawing.Point(3, 59);
            this._applicationInitialViewGroupBox.Name = "_applicationInitialViewGroupBox";
            this._applicationInitialViewGroupBox.Size = new System.Drawing.Size(612, 45);
            this._applicationInitialViewGroupBox.TabIndex = 1;
            this._applicationInitialViewGroupBox.TabStop = false;
            this._applicationInitialViewGroupBox.Text = "Initial View";
            // 
            // _applicationInitialViewSaveButton
            // 
            this._applicationInitialViewSaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._applicationInitialViewSaveButton.Location = new System.Drawing.Point(506, 14);
            this._applicationInitialViewSaveButton.Name = "_applicationInitialViewSaveButton";
            this._applicationInitialViewSaveButton.Size = new System.Drawing.Size(100, 23);
            this._applicationInitialViewSaveButton.TabIndex = 1;
            this._applicationInitialViewSaveButton.Text = "Save";
            this._applicationInitialViewSaveButton.UseVisualStyleBackColor = true;
            // 
            // _applicationInitialViewTextBox
            // 
            this._applicationInitialViewTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._applicationInitialViewTextBox.Location = new System.Drawing.Point(6, 17);
            this._applicationInitialViewTextBox.Name = "_applicationInitialViewTextBox";
            this._applicationInitialViewTextBox.Size = new System.Drawing.Size(494, 18);
            this._applicationInitialViewTextBox.TabIndex = 0;
            // 
            // _applicationOfflineDocumentRootGroupBox
            // 
            this._applicationOfflineDocumentRootGroupBox.Controls.Add(this._applicationOfflineDocumentRootBrowseButton);
            this._applicationOfflineDocumentRootGroupBox.Controls.Add(this._applicationOfflineDocumentRootTextBox);
            this._applicationOfflineDocumentRootGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._applicationOfflineDocumentRootGroupBox.Location = new System.Drawing.Point(3, 14);
            this._applicationOfflineDocumentRootGroupBox.Name = "_applicationOfflineDocumentRootGroupBox";
            this._applicationOfflineDocumentRootGroupBox.Size = new System.Drawing.Size(612, 45);
            this._applicationOfflineDocumentRootGroupBox.TabIndex = 0;
            this._applicationOfflineDocumentRootGroupBox.TabStop = false;
            this._applicationOfflineDocumentRootGroupBox.Text = "Offline Document Root";
            // 
            // _applicationOfflineDocumentRootBrowseButton
            // 
            this._applicationOfflineDocumentRootBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._applicationOfflineDocumentRootBrowseButton.Location = new System.Drawing.Point(506, 14);
            this._applicationOfflineDocumentRootBrowseButton.Name = "_applicationOfflineDocumentRootBrowseButton";
            this._applicationOfflineDocumentRootBrowseButton.Size = new System.Drawing.Size(100, 23);
            this._applicationOfflineDocumentRootBrowseButton.TabIndex = 1;
            this._applicationOfflineDocumentRootBrowseButton.Text = "Browse...";
            this._applicationOfflineDocumentRootBrowseButton.UseVisualStyleBackColor = true;
            // 
            // _applicationOfflineDocumentRootTextBox
            // 
            this._applicationOfflineDocumentRootTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._applicationOfflineDocumentRootTextBox.Location = new System.Drawing.Point(6, 17);
            this._applicationOfflineDocumentRootTextBox.Name = "_applicationOfflineDocumentRootTextBox";
            this._applicationOfflineDocumentRootTextBox.ReadOnly = true;
            this._applicationOfflineDocumentRootTextBox.Size = new System.Drawing.Size(494, 18);
            this._applicationOfflineDocumentRootTextBox.TabIndex = 0;
            // 
            // _webBrowserGroupBox
            // 
            this._webBrowserGroupBox.Controls.Add(this._webBrowserReleaseDefaultButton);
            this._webBrowserGroupBox.Controls.Add(this._webBrowserDebugDefaultButton);
            this._webBrowserGroupBox.Controls.Add(this._webBrowserWebBrowserShortcutEnabledCheckBox);
            this._webBrowserGroupBox.Controls.Add(this._webBrowserScriptErrorsSuppressedCheckBox);
            this._webBrowserGroupBox.Controls.Add(this._webBrowserIsWebBrowserContextMenuEnabledCheckBox);
            this._webBrowserGroupBox.Controls.Add(this._webBrowserAllowWebBrowserDropCheckBox);
            this._webBrowserGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this._webBrowserGroupBox.Location = new System.Drawing.Point(3, 3);
            this._webBrowserGroupBox.Name = "_webBrowserGroupBox";
            this._webBrowserGroupBox.Size = new System.Drawing.Size(618, 133);
            this._webBrowserGroupBox.TabIndex = 0;
            this._webBrowserGroupBox.TabStop = false;
            this._webBrowserGroupBox.Text = "WebBrowser";
            // 
            // _webBrowserReleaseDefaultButton
            // 
            this._webBrowserReleaseDefaultButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._webBrowserReleaseDefaultButton.Location = new System.Drawing.Point(492, 104);
            this._webBrowserReleaseDefaultButton.Name = "_webBrowserReleaseDefaultButton";
            this._webBrowserReleaseDefaultButton.Size = new System.Drawing.Size(120, 23);
            this._webBrowserReleaseDefaultButton.TabIndex = 5;
            this._webBrowserReleaseDefaultButton.Text = "Release Default";
            this._webBrowserReleaseDefaultButton.UseVisualStyleBackColor = true;
            // 
            // _webBrowserDebugDefaultButton
            // 
            this._webBrowserDebugDefaultButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._webBrowserDebugDefaultButton.Location = new System.Drawing.Point(366, 104);
            this._webBrowserDebugDefaultButton.Name = "_webBrowserDebugDefaultButton";
            this._webBrowserDebugDefaultButton.Size = new System.Drawing.Size(120, 23);
            this._webBrowserDebugDefaultButton.TabIndex = 4;
            this._webBrowserDebugDefaultButton.Text = "Debug Default";
            this._webBrowserDebugDefaultButton.UseVisualStyleBackColor = true;
            // 
            // _webBrowserWebBrowserShortcutEnabledCheckBox
            // 
            this._webBrowserWebBrowserShortcutEnabledCheckBox.AutoSize = true;
            this._webBrowserWebBrowserShortcutEnabledCheckBox.Checked = Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default.MainForm_WebBrowserWebBrowserShortcutsEnabled;
            this._webBrowserWebBrowserShortcutEnabledCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default, "MainForm_WebBrowserWebBrowserShortcutsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._webBrowserWebBrowserShortcutEnabledCheckBox.Location = new System.Drawing.Point(7, 83);
            this._webBrowserWebBrowserShortcutEnabledCheckBox.Name = "_webBrowserWebBrowserShortcutEnabledCheckBox";
            this._webBrowserWebBrowserShortcutEnabledCheckBox.Size = new System.Drawing.Size(174, 15);
            this._webBrowserWebBrowserShortcutEnabledCheckBox.TabIndex = 3;
            this._webBrowserWebBrowserShortcutEnabledCheckBox.Text = "WebBrowserShortcutEnabled";
            this._webBrowserWebBrowserShortcutEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // _webBrowserScriptErrorsSuppressedCheckBox
            // 
            this._webBrowserScriptErrorsSuppressedCheckBox.AutoSize = true;
            this._webBrowserScriptErrorsSuppressedCheckBox.Checked = Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default.MainForm_WebBrowserScriptErrorsSuppressed;
            this._webBrowserScriptErrorsSuppressedCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._webBrowserScriptErrorsSuppressedCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default, "MainForm_WebBrowserScriptErrorsSuppressed", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._webBrowserScriptErrorsSuppressedCheckBox.Location = new System.Drawing.Point(7, 61);
            this._webBrowserScriptErrorsSuppressedCheckBox.Name = "_webBrowserScriptErrorsSuppressedCheckBox";
            this._webBrowserScriptErrorsSuppressedCheckBox.Size = new System.Drawing.Size(156, 15);
            this._webBrowserScriptErrorsSuppressedCheckBox.TabIndex = 2;
            this._webBrowserScriptErrorsSuppressedCheckBox.Text = "ScriptErrorsSuppressed";
            this._webBrowserScriptErrorsSuppressedCheckBox.UseVisualStyleBackColor = true;
            // 
            // _webBrowserIsWebBrowserContextMenuEnabledCheckBox
            // 
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.AutoSize = true;
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.Checked = Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default.MainForm_WebBrowserIsWebBrowserContextMenuEnabled;
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default, "MainForm_WebBrowserIsWebBrowserContextMenuEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.Location = new System.Drawing.Point(7, 39);
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.Name = "_webBrowserIsWebBrowserContextMenuEnabledCheckBox";
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.Size = new System.Drawing.Size(204, 15);
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.TabIndex = 1;
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.Text = "IsWebBrowserContextMenuEnabled";
            this._webBrowserIsWebBrowserContextMenuEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // _webBrowserAllowWebBrowserDropCheckBox
            // 
            this._webBrowserAllowWebBrowserDropCheckBox.AutoSize = true;
            this._webBrowserAllowWebBrowserDropCheckBox.Checked = Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default.MainForm_WebBrowserAllowBrowserDrop;
            this._webBrowserAllowWebBrowserDropCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default, "MainForm_WebBrowserAllowBrowserDrop", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._webBrowserAllowWebBrowserDropCheckBox.Location = new System.Drawing.Point(6, 17);
            this._webBrowserAllowWebBrowserDropCheckBox.Name = "_webBrowserAllowWebBrowserDropCheckBox";
            this._webBrowserAllowWebBrowserDropCheckBox.Size = new System.Drawing.Size(138, 15);
            this._webBrowserAllowWebBrowserDropCheckBox.TabIndex = 0;
            this._webBrowserAllowWebBrowserDropCheckBox.Text = "AllowWebBrowserDrop";
            this._webBrowserAllowWebBrowserDropCheckBox.UseVisualStyleBackColor = true;
            // 
            // DebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 11F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default.DebugForm_Size;
            this.ControlBox = false;
            this.Controls.Add(this._tabControl);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default, "DebugForm_Location", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DataBindings.Add(new System.Windows.Forms.Binding("ClientSize", global::Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default, "DebugForm_Size", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Font = new System.Drawing.Font("ＭＳ ゴシック", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Location = Jp.Zendebex.Client.ControlPanel.Properties.Settings.Default.DebugForm_Location;
            this.MinimumSize = new System.Drawing.Size(320, 240);
            this.Name = "DebugForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Debug Window";
            this._tabControl.ResumeLayout(false);
            this._consoleTabPage.ResumeLayout(false);
            this._consoleSplitContainer.Panel1.ResumeLayout(false);
            this._consoleSplitContainer.Panel1.PerformLayout();
            this._consoleSplitContainer.Panel2.ResumeLayout(false);
            this._consoleSplitContainer.Panel2.PerformLayout();
            this._consoleSplitContainer.ResumeLayout(false);
            this._consoleControlPanel.ResumeLayout(false);
            this._settingTabPage.ResumeLayout(false);
            this._applicationGroupBox.ResumeLayout(false);
            this._applicationInitialViewGroupBox.ResumeLayout(false);
            this._applicationInitialViewGroupBox.PerformLayout();
            this._applicationOfflineDocumentRootGroupBox.ResumeLayout(false);
            this._applicationOfflineDocumentRootGroupBox.PerformLayout();
            this._webBrowserGroupBox.ResumeLayout(false);
            this._webBrowserGroupBox.PerformLayout();
            this.ResumeLayout(false);

		}


	}


}
