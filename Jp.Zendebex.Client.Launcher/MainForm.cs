/*
 * A hidden, fully transparent form that exists only to own a tray icon and its context menu. The
 * constructor builds the designer components first, then fills the menu, then wires the icon's
 * clicks, since both steps use the objects that InitializeComponent creates. Menu actions call
 * Program.Instance.Core to launch or terminate the control panel process and to suspend, resume or
 * re-speed transfer. The nested item classes form a single-choice submenu: a left-clicked value
 * item refreshes its parent's caption and raises the parent's ValueChange, and the parent is also
 * refreshed from Core whenever the menu opens.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using At.Pkgs.Logging;
using Jp.Zendebex.Client.Core;
using Jp.Zendebex.Client.Core.Model;


namespace Jp.Zendebex.Client.Launcher
{
	public class MainForm : Form
	{
		#region field

		private IContainer components;

		private NotifyIcon _notifyIcon;

		private ContextMenuStrip _notifyContextMenuStrip;

		#endregion

		#region cotr

		public MainForm()
		{
			this.InitializeComponent();

			this.InitializeNotifyContextMenuStrip();
			this.InitializeNotifyIcon();

			this.FormClosing += (sender, @event) =>
			{
				// Hides the icon as the form closes, so its tray entry is removed instead of
				// lingering.
				this.NotifyIcon.Visible = false;
			};
		}

		#endregion

		#region property

		public ContextMenuStrip NotifyContextMenuStrip => _notifyContextMenuStrip;

		public NotifyIcon NotifyIcon => _notifyIcon;

		public IWin32Window NotifyIconWindow
		{
			get
			{
				// Reads NotifyIcon's non-public "window" field by reflection to reach the hidden
				// window that receives the icon's messages; the Closed handler compares its Handle
				// with the foreground window. This relies on that field existing under that name.
				var fieldInfo = typeof( NotifyIcon ).GetField( "window", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
				return (IWin32Window)fieldInfo.GetValue( this.NotifyIcon );
			}
		}

		#endregion

		#region function

		#region public function

		public void LaunchControlPanel()
		{
			Program.Instance.Core.Process.Launch( ProcessKind.ControlPanel );
		}

		#endregion

		#region protected function

		protected virtual void InitializeNotifyContextMenuStrip()
		{
			// コントロールパネル
			this.NotifyContextMenuStrip.Items.Add( new ToolStripButtonItem( "コントロールパネル", ( sender, @event ) =>
			 {
				 this.LaunchControlPanel();
			 } ) );

			this.NotifyContextMenuStrip.Items.Add( new ToolStripSeparator() );

			// 転送ボタン
			{
				var transferItem = new ToolStripValueSelectItem<bool>( "転送 ({0})" );

				transferItem.Add( "有効", true );
				transferItem.Add( "無効", false );
				// Fires only when a left-clicked value item is picked; true resumes transfer and
				// false suspends it.
				transferItem.ValueChange += ( sender, value ) =>
				{
					if( value )
					{
						Program.Instance.Core.Transfer.ResumeWork();
					}
					else
					{
						Program.Instance.Core.Transfer.SuspendWork();
					}
				};

				this.NotifyContextMenuStrip.Items.Add( transferItem );
				// Each opening re-reads the state from Core: if IsWorking() returns true, the
				// caption becomes "転送 (有効)" and the 有効 item is disabled, leaving only 無効
				// clickable.
				this.NotifyContextMenuStrip.Opening += ( sender, @event ) =>
				{
					transferItem.UpdateText( Program.Instance.Core.Transfer.IsWorking() );
				};
			}

			// 転送速度
			{
				var speedItem = new ToolStripValueSelectItem<SpeedKind>( "速度 ({0})" );

				speedItem.Add( "最高速", SpeedKind.Fast );
				speedItem.Add( "通常", SpeedKind.Middle );
				speedItem.Add( "低速", SpeedKind.Slow );
				speedItem.Add( "最低速", SpeedKind.VerySlow );

				speedItem.ValueChange += ( sender, value ) =>
				{
					Program.Instance.Core.Transfer.UpdateSpeed( value );
				};

				this.NotifyContextMenuStrip.Items.Add( speedItem );
				this.NotifyContextMenuStrip.Opening += ( sender, @event ) =>
				{
					speedItem.UpdateText( Program.Instance.Core.Transfer.GetSpeed() );
				};
			}

			this.NotifyContextMenuStrip.Items.Add( new ToolStripSeparator() );

			// 終了
			this.NotifyContextMenuStrip.Items.Add( new ToolStripButtonItem( "終了", ( sender, @event ) =>
			 {
				 /*
				  * メインFormはコントロールパネルを起動したのみで、
				  * プロセスの管理は行っていないので、
				  * コントロールパネルプロセスに対して終了シグナルを送信し、
				  * メインFormもクローズさせる
				  */
				 Program.Instance.Core.Process.Terminate( ProcessKind.ControlPanel, 10000 );
				 // Closing the form raises FormClosing, which hides the tray icon.
				 this.Close();
			 } ) );

			this.NotifyContextMenuStrip.PreviewKeyDown += ( sender, @event ) =>
			{
				// Only key presses with Alt held are handled.
				if( @event.Alt == false )
				{
					return;
				}

				/*
				 * [Alt]キー押下時、
				 * NotifyIconを開いているウインドウポジションに応じて、スタートメニューが開くのを抑止する
				 */
				User32.SetForegroundWindow( User32.GetDesktopWindow() );
			};

			this.NotifyContextMenuStrip.Closed += ( sender, @event ) =>
			{
				/*
				 * NotifyIconメニュー展開前にコントロールパネルをアクティブ化すると、
				 * メニューアイテムクリック時、
				 * スタートメニューが開く事があるのでその抑止
				 */
				var hWnd = User32.GetForegroundWindow();
				// Acts only when the icon's own hidden window was left in the foreground.
				if( hWnd != this.NotifyIconWindow.Handle )
				{
					return;
				}

				User32.SetForegroundWindow( User32.GetDesktopWindow() );
			};
		}

		protected virtual void InitializeNotifyIcon()
		{
			// Only a left click launches; the right-click menu comes from the ContextMenuStrip
			// assigned in InitializeComponent.
			this.NotifyIcon.MouseClick += ( sender, e ) =>
			{
				// 左クリックしたとき
				if( e.Button != MouseButtons.Left )
				{
					return;
				}

				this.LaunchControlPanel();
			};

			// The balloon click carries no mouse data, so the handler checks Control.MouseButtons,
			// the buttons currently held down.
			this.NotifyIcon.BalloonTipClicked += ( sender, e ) =>
			{
				// 左クリックしたとき
				if( MouseButtons != MouseButtons.Left )
				{
					return;
				}

				this.LaunchControlPanel();
			};
		}

		protected override void Dispose( bool disposing )
		{
			// The icon and menu were created with this container, so disposing it disposes them
			// too.
			if( disposing && ( this.components != null ) )
			{
				this.components.Dispose();
			}

			base.Dispose( disposing );
		}

		#endregion

		#region private function

		/// <summary>
		/// Opacity 0, minimized state, no taskbar button and a 6x6 client size keep the form from
		/// ever being visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			var resources = new ComponentResourceManager( typeof( MainForm ) );
			this._notifyIcon = new NotifyIcon( this.components );
			this._notifyContextMenuStrip = new ContextMenuStrip( this.components );
			this.SuspendLayout();

			// _notifyIcon
			this._notifyIcon.ContextMenuStrip = this._notifyContextMenuStrip;
			this._notifyIcon.Icon = (Icon)resources.GetObject( "_notifyIcon.Icon" );
			this._notifyIcon.Visible = true;

			// _notifyContextMenuStrip
			this._notifyContextMenuStrip.Name = "_notifyContextMenuStrip";
			this._notifyContextMenuStrip.ShowImageMargin = false;
			this._notifyContextMenuStrip.Size = new Size( 36, 4 );

			// MainForm
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ClientSize = new Size( 6, 6 );
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Icon = (Icon)resources.GetObject( "$this.Icon" );
			this.Name = "MainForm";
			this.Opacity = 0D;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.WindowState = FormWindowState.Minimized;
			this.ResumeLayout( false );
		}

		#endregion

		#endregion

		#region class

		#region ToolStripButtonItem

		/// <summary>
		/// Runs the handler only for left clicks. A captured local holds the button from the most
		/// recent MouseDown on this item; it is None until the first press, and Click checks it.
		/// </summary>
		public class ToolStripButtonItem : ToolStripMenuItem
		{
			#region cotr

			public ToolStripButtonItem( string text, EventHandler handler )
			{
				this.Text = text;

				var mouseButton = MouseButtons.None;
				this.MouseDown += ( sender, @event ) =>
				{
					mouseButton = @event.Button;
				};

				this.Click += ( sender, @event ) =>
				{
					// 左クリック以外はキャンセル
					if( mouseButton != MouseButtons.Left )
					{
						return;
					}

					handler( sender, @event );
				};
			}

			#endregion
		}

		#endregion

		#region ToolStripValueItem

		public class ToolStripValueItem<ValueType> : ToolStripButtonItem
		{
			#region cotr

			/// <summary>
			/// The handler updates the parent's caption before raising ValueChange, so listeners
			/// already see the new text.
			/// </summary>
			public ToolStripValueItem( ToolStripValueSelectItem<ValueType> parent, string text, ValueType value )
				: base( text, ( sender, @event ) =>
				{
					parent.UpdateText( value );
					parent.OnValueChange( sender, value );
				} )
			{
				this.Value = value;
			}

			#endregion

			#region property

			public ValueType Value { get; }

			#endregion
		}

		#endregion

		#region ToolStripValueSelectItem

		public class ToolStripValueSelectItem<ValueType> : ToolStripMenuItem
		{
			#region event

			/// <summary>
			/// 値に変化があったときのイベントハンドラデリゲート
			/// </summary>
			/// <param name="sender">イベント発生オブジェクト</param>
			/// <param name="value">変更後の値</param>
			public delegate void ValueChangeEventHandler( object sender, ValueType value );

			/// <summary>
			/// 値に変化があったときのイベント
			/// </summary>
			public event ValueChangeEventHandler ValueChange;

			#endregion

			#region field

			#region private

			private string _textFormat;

			private ToolStripDropDownMenu _menu;

			#endregion

			#endregion

			#region cotr

			public ToolStripValueSelectItem( string textFormat )
			{
				_textFormat = textFormat;

				_menu = new ToolStripDropDownMenu();
				_menu.ShowImageMargin = false;
				// Cancels closing only when an item was clicked, so the submenu stays open after a
				// choice; any other close reason closes it normally.
				_menu.Closing += ( sender, @event ) =>
				{
					/*
					* TransferToolStripMenuItem選択後にメニューが閉じてしまうのを防止
					*/
					@event.Cancel = ( @event.CloseReason == ToolStripDropDownCloseReason.ItemClicked );
				};

				this.DropDown = _menu;
			}

			#endregion

			#region public function

			/// <summary>
			/// Scans the submenu for value items. The matching item sets the caption through the
			/// format, e.g. "速度 ({0})" with 通常 gives "速度 (通常)", and is disabled; every other item
			/// is re-enabled. With no match the caption is left as it was; with duplicate values
			/// the last match sets it.
			/// </summary>
			public void UpdateText( ValueType value )
			{
				foreach( var item in _menu.Items )
				{
					if( ( item is ToolStripValueItem<ValueType> ) == false )
					{
						continue;
					}

					var toolStripValueItem = (ToolStripValueItem<ValueType>)item;
					if( toolStripValueItem.Value.Equals( value ) )
					{
						this.Text = string.Format( _textFormat, toolStripValueItem.Text );
						toolStripValueItem.Enabled = false;
					}
					else
					{
						toolStripValueItem.Enabled = true;
					}
				}
			}

			#endregion
		
			#region public function

			public void Add( string text, ValueType value )
			{
				_menu.Items.Add( new ToolStripValueItem<ValueType>( this, text, value ) );
			}

			/// <summary>
			/// With no subscribers, nothing happens.
			/// </summary>
			public void OnValueChange( object sender, ValueType value )
			{
				this.ValueChange?.Invoke( sender, value );
			}
			#endregion
		}

		#endregion

		#endregion
	}
}
