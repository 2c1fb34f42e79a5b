/*
 * A window whose whole client area below an About menu is a web browser. Page scripts reach the
 * application's Client through that browser. The constructor builds the designer controls first,
 * then the Client, error form and debug form, then wires the menu, show and close events. Browser
 * options are bound to Settings, and closing the window saves them.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using Jp.Zendebex.Client.ControlPanel.Properties;

namespace Jp.Zendebex.Client.ControlPanel
{
    public class MainForm : Form
    {
        private IContainer components;
        private MenuStrip _menuStrip;
        private ToolStripMenuItem _aboutToolStripMenuItem;
        private WebBrowser _webBrowser;
        private FolderBrowserDialog _folderBrowserDialog;
        private DebugForm _debugForm;
        private ErrorForm _errorForm;
        private Client _client;

        public MainForm()
        {
            InitializeComponent();
            // InitializeComponent must run before this, since the WebBrowser property returns the
            // _webBrowser field it creates.
            _client = new Client(this);
            // The page reaches the Client as window.external.
            WebBrowser.ObjectForScripting = _client;
            _errorForm = new ErrorForm();
            // Shows itself when DebugForm_Visible is set.
            _debugForm = new DebugForm(this);

            _aboutToolStripMenuItem.Click += (sender, @event) =>
            {
                using (var aboutForm = new AboutForm())
                {
                    aboutForm.ShowDialog(this);
                }
            };
            Shown += (sender, @event) =>
            {
                // The first view loads only once the window has been displayed, not while it is
                // being built.
                Client.Load(Settings.Default.Application_InitialView, null);
            };
            FormClosed += (sender, @event) =>
            {
                // Mono's settings provider writes a setting still at its default as an empty value,
                // which reads back as "" next time; assigning the value writes it out.
                foreach (SettingsPropertyValue value in Settings.Default.PropertyValues)
                {
                    if (value.UsingDefaultValue) value.PropertyValue = value.PropertyValue;
                }
                // Saving comes after the loop, so the settings just reassigned there are written
                // too.
                Settings.Default.Save();
            };
        }

        public WebBrowser WebBrowser
        {
            get { return _webBrowser; }
        }

        public DebugForm DebugForm
        {
            get { return _debugForm; }
        }

        public ErrorForm ErrorForm
        {
            get { return _errorForm; }
        }

        public FolderBrowserDialog FolderBrowserDialog
        {
            get { return _folderBrowserDialog; }
        }

        public Client Client
        {
            get { return _client; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With OnPropertyChanged, a change to a bound browser option updates Settings at once. The
        /// browser is added before the menu strip, so the strip docks at the top and the browser
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            _menuStrip = new MenuStrip();
            _aboutToolStripMenuItem = new ToolStripMenuItem();
            _webBrowser = new WebBrowser();
            _folderBrowserDialog = new FolderBrowserDialog();
            _menuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // _menuStrip
            // 
            _menuStrip.Items.Add(_aboutToolStripMenuItem);
            _menuStrip.Location = new Point(0, 0);
            _menuStrip.Name = "_menuStrip";
            _menuStrip.Size = new Size(800, 24);
            _menuStrip.TabIndex = 1;
            // 
            // _aboutToolStripMenuItem
            // 
            _aboutToolStripMenuItem.Name = "_aboutToolStripMenuItem";
            _aboutToolStripMenuItem.Text = "このソフトウェアについて";
            // 
            // _webBrowser
            // 
            _webBrowser.AllowWebBrowserDrop = Settings.Default.MainForm_WebBrowserAllowBrowserDrop;
            _webBrowser.DataBindings.Add(new Binding("AllowWebBrowserDrop", Settings.Default, "MainForm_WebBrowserAllowBrowserDrop", true, DataSourceUpdateMode.OnPropertyChanged));
            _webBrowser.DataBindings.Add(new Binding("ScriptErrorsSuppressed", Settings.Default, "MainForm_WebBrowserScriptErrorsSuppressed", true, DataSourceUpdateMode.OnPropertyChanged));
            _webBrowser.DataBindings.Add(new Binding("IsWebBrowserContextMenuEnabled", Settings.Default, "MainForm_WebBrowserIsWebBrowserContextMenuEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            _webBrowser.DataBindings.Add(new Binding("WebBrowserShortcutsEnabled", Settings.Default, "MainForm_WebBrowserWebBrowserShortcutsEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
            _webBrowser.Dock = DockStyle.Fill;
            _webBrowser.IsWebBrowserContextMenuEnabled = Settings.Default.MainForm_WebBrowserIsWebBrowserContextMenuEnabled;
            _webBrowser.Location = new Point(0, 24);
            _webBrowser.MinimumSize = new Size(20, 20);
            _webBrowser.Name = "_webBrowser";
            _webBrowser.ScriptErrorsSuppressed = Settings.Default.MainForm_WebBrowserScriptErrorsSuppressed;
            _webBrowser.Size = new Size(800, 576);
            _webBrowser.TabIndex = 0;
            _webBrowser.WebBrowserShortcutsEnabled = Settings.Default.MainForm_WebBrowserWebBrowserShortcutsEnabled;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 600);
            Controls.Add(_webBrowser);
            Controls.Add(_menuStrip);
            MainMenuStrip = _menuStrip;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Zendebex コントロールパネル";
            _menuStrip.ResumeLayout(false);
            _menuStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
