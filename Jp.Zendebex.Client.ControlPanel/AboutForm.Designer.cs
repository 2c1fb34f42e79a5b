using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Jp.Zendebex.Client.ControlPanel
{
    public partial class AboutForm : Form
    {
        private IContainer components;
        private Button _closeButton;
        private TextBox _textBox;

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AboutForm));
            _closeButton = new Button();
            _textBox = new TextBox();
            SuspendLayout();
            // 
            // _closeButton
            // 
            _closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _closeButton.BackColor = SystemColors.ButtonFace;
            _closeButton.DialogResult = DialogResult.Cancel;
            _closeButton.Location = new Point(227, 180);
            _closeButton.Name = "_closeButton";
            _closeButton.Size = new Size(75, 23);
            _closeButton.TabIndex = 0;
            _closeButton.Text = "閉じる";
            _closeButton.UseVisualStyleBackColor = false;
            // 
            // _textBox
            // 
            _textBox.Dock = DockStyle.Top;
            _textBox.Location = new Point(0, 0);
            _textBox.Multiline = true;
            _textBox.Name = "_textBox";
            _textBox.ReadOnly = true;
            _textBox.ScrollBars = ScrollBars.Vertical;
            _textBox.Size = new Size(314, 167);
            _textBox.TabIndex = 1;
            _textBox.Text = resources.GetString("_textBox.Text");
            _textBox.TextAlign = HorizontalAlignment.Center;
            // 
            // AboutForm
            // 
            AcceptButton = _closeButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(86,108,115);
            CancelButton = _closeButton;
            ClientSize = new Size(314, 215);
            Controls.Add(_textBox);
            Controls.Add(_closeButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "このソフトウェアについて";
            ResumeLayout(false);
            PerformLayout();

        }

    }
}
