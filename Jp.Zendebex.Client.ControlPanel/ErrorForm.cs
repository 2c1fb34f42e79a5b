/*
 * A modal, read-only window that shows an exception's text. InvokeShowDialog may be called from
 * any thread: it moves onto the form's thread, fills the text box and then shows the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jp.Zendebex.Client.ControlPanel
{
    public class ErrorForm : Form
    {
        private TextBox _textBox;
        private Button _closeButton;

        public ErrorForm()
        {
            InitializeComponent();
            // The handle ties the form to the thread that made it, so other threads can Invoke.
            CreateHandle();
        }

        public string Content
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        /// <summary>
        /// Shows the exception modally on the form's own thread; callable from any thread.
        /// </summary>
        public void InvokeShowDialog(Exception exception)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker) (() => InvokeShowDialog(exception)));
                return;
            }
            // Line breaks are first folded to \n and then expanded, so lone \n and \r\n both end
            // as \r\n, which the multiline TextBox needs.
            Content = exception.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
            ShowDialog();
        }

        private void InitializeComponent()
        {
            _textBox = new TextBox();
            _closeButton = new Button();
            SuspendLayout();
            // 
            // _textBox
            // 
            _textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _textBox.Location = new Point(0, 0);
            _textBox.Multiline = true;
            _textBox.Name = "_textBox";
            _textBox.ReadOnly = true;
            _textBox.ScrollBars = ScrollBars.Both;
            _textBox.Size = new Size(480, 280);
            _textBox.TabIndex = 1;
            _textBox.WordWrap = false;
            // 
            // _closeButton
            // 
            _closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _closeButton.DialogResult = DialogResult.Cancel;
            _closeButton.Location = new Point(393, 287);
            _closeButton.Name = "_closeButton";
            _closeButton.Size = new Size(75, 23);
            _closeButton.TabIndex = 0;
            _closeButton.Text = "閉じる";
            // 
            // ErrorForm
            // 
            AcceptButton = _closeButton;
            CancelButton = _closeButton;
            ClientSize = new Size(480, 320);
            Controls.Add(_textBox);
            Controls.Add(_closeButton);
            Name = "ErrorForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "エラー";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
