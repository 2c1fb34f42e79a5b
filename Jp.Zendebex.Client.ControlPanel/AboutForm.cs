/*
 * Shows the About dialog's text with the core version filled in, and closes on a left click of the
 * close button.
 */
using System.Windows.Forms;

namespace Jp.Zendebex.Client.ControlPanel
{
    public partial class AboutForm : Form
    {
        public string Content
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        public Button CloseButton
        {
            get { return _closeButton; }
        }

        public AboutForm()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates the text box and loads the text
            // holding the ${VERSION} token.
            Content = Content.Replace("${VERSION}", Program.Instance.Core.Version);

            CloseButton.MouseClick += (sender, @event) =>
            {
                // Clicks with other mouse buttons are ignored here.
                if (@event.Button != MouseButtons.Left) return;
                Close();
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
