using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Jp.Zendebex.Client.Core.Model;
using Jp.Zendebex.Client.Launcher;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tray menu of the launcher, built as Program builds it (MainForm reads Program.Instance).
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private readonly MainForm _form;
        private readonly int[] _controlPanelsBefore;

        public LauncherTests()
        {
            TestSupport.ResetData();
            _controlPanelsBefore = ControlPanels();
            // Shown and closed as Program runs it; a tray icon left visible stalls Mono's domain unload.
            _form = new MainForm();
            _form.Show();
        }

        public void Dispose()
        {
            _form.Close();
            // Control panels a test started and left running.
            foreach (var id in ControlPanels().Except(_controlPanelsBefore))
            {
                try { Process.GetProcessById(id).Kill(); } catch (Exception) { }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LeftClickOnIconOrItemLaunchesControlPanel(bool item)
        {
            if (item) Click(Item("コントロールパネル"));
            else ClickIcon(MouseButtons.Left);

            Assert.Single(StartedControlPanels(5000));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RightClickIsIgnored(bool item)
        {
            if (item) Click(Item("コントロールパネル"), MouseButtons.Right);
            else ClickIcon(MouseButtons.Right);

            Assert.Empty(StartedControlPanels(1000));
        }

        [Fact]
        public void TransferItemsSuspendAndResume()
        {
            var transfer = _form.NotifyContextMenuStrip.Items.OfType<MainForm.ToolStripValueSelectItem<bool>>().Single();
            // On the tray, Mono closes the shown menu before the item's Click runs.
            _form.NotifyContextMenuStrip.Show(System.Drawing.Point.Empty);
            _form.NotifyContextMenuStrip.Close(ToolStripDropDownCloseReason.ItemClicked);

            Click(SubItem(transfer, "無効"));
            Assert.False(TestSupport.Core.Transfer.IsWorking());
            Assert.Equal("転送 (無効)", transfer.Text);
            Assert.False(SubItem(transfer, "無効").Enabled);

            Click(SubItem(transfer, "有効"));
            Assert.True(TestSupport.Core.Transfer.IsWorking());
            Assert.Equal("転送 (有効)", transfer.Text);
        }

        [Fact]
        public void SpeedItemSetsSpeed()
        {
            var speed = _form.NotifyContextMenuStrip.Items.OfType<MainForm.ToolStripValueSelectItem<SpeedKind>>().Single();

            Click(SubItem(speed, "低速"));

            Assert.Equal(SpeedKind.Slow, TestSupport.Core.Transfer.GetSpeed());
            Assert.Equal("速度 (低速)", speed.Text);
        }

        [Fact]
        public void OpeningTakesCaptionsFromCoreAndDisablesCurrentItems()
        {
            TestSupport.Core.Transfer.SuspendWork();
            TestSupport.Core.Transfer.UpdateSpeed(SpeedKind.VerySlow);

            Open();

            var transfer = _form.NotifyContextMenuStrip.Items.OfType<MainForm.ToolStripValueSelectItem<bool>>().Single();
            var speed = _form.NotifyContextMenuStrip.Items.OfType<MainForm.ToolStripValueSelectItem<SpeedKind>>().Single();
            Assert.Equal("転送 (無効)", transfer.Text);
            Assert.Equal("速度 (最低速)", speed.Text);
            Assert.Equal(new[] { true, false }, transfer.DropDownItems.Cast<ToolStripItem>().Select(i => i.Enabled));
            Assert.Equal(new[] { true, true, true, false }, speed.DropDownItems.Cast<ToolStripItem>().Select(i => i.Enabled));
        }

        [Fact]
        public void ExitClosesTheLauncher()
        {
            // Terminate asks the control panels it finds by name to close; Mono finds none by that
            // name here (see ControlPanels), so only the launcher's own closing is seen.
            Click(Item("終了"));

            Assert.True(_form.IsDisposed);
            Assert.False(_form.NotifyIcon.Visible);
        }

        private void Open()
        {
            typeof(ToolStripDropDown).GetMethod("OnOpening", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_form.NotifyContextMenuStrip, new object[] { new System.ComponentModel.CancelEventArgs() });
        }

        private ToolStripItem Item(string text)
        {
            return _form.NotifyContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        private static ToolStripItem SubItem(ToolStripMenuItem parent, string text)
        {
            return parent.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        // The items act on Click only after a MouseDown of the left button, as a mouse click gives.
        private static void Click(ToolStripItem item, MouseButtons button = MouseButtons.Left)
        {
            typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(item, new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });
            item.PerformClick();
        }

        private void ClickIcon(MouseButtons button)
        {
            typeof(NotifyIcon).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_form.NotifyIcon, new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });
        }

        // A started process shows the control panel's command line once it has exec'd.
        private int[] StartedControlPanels(int timeout)
        {
            var watch = Stopwatch.StartNew();
            int[] started;
            while ((started = ControlPanels().Except(_controlPanelsBefore).ToArray()).Length == 0 && watch.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(100);
            }
            return started;
        }

        // Mono names other managed processes after its own binary (mono-sgen), so control panels of
        // this build are found by their command line.
        private static int[] ControlPanels()
        {
            var binary = TestSupport.Core.Process.GetBinaryPath(ProcessKind.ControlPanel);
            return Process.GetProcesses().Where(p =>
            {
                try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(binary); }
                catch (Exception) { return false; }
            }).Select(p => p.Id).ToArray();
        }
    }
}
