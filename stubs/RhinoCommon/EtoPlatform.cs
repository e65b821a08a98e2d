// Stand-in: a plain Eto platform that Rhino would give. Its handlers keep what is set and
// show nothing; a modal dialog is answered through ModalShown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI
{
    public class EtoPlatform : Platform
    {
        static readonly EtoPlatform shared = new EtoPlatform();

        /// <summary>Called by Dialog.ShowModal with the dialog; when null, ShowModal just returns.</summary>
        public static Action<Dialog> ModalShown;

        public override string ID => "RhinoStandIn";
        public override bool IsDesktop => true;

        public EtoPlatform()
        {
            Add<Dialog.IHandler>(() => new DialogHandler());
            Add<Button.IHandler>(() => new ButtonHandler());
            Add<CheckBox.IHandler>(() => new CheckBoxHandler());
            Add<TextArea.IHandler>(() => new TextAreaHandler());
            Add<TableLayout.IHandler>(() => new TableLayoutHandler());
            Add<Application.IHandler>(() => new ApplicationHandler());
        }

        /// <summary>Makes the shared stand-in platform the current one for this thread; safe to call many times.</summary>
        public static void Init()
        {
            if (Platform.Instance != shared)
                Platform.Initialize(shared);
            // Dialog.ShowModal fails without an Application, which Rhino always has.
            if (Application.Instance == null)
                new Application(shared);
        }
    }

    /// <summary>
    /// Shared handler: keeps every value set and does nothing else. It also carries the text,
    /// padding and size members that several widget interfaces share.
    /// </summary>
    class ControlHandler : Control.IHandler
    {
        public Widget Widget { get; set; }
        public string ID { get; set; }
        public IntPtr NativeHandle => IntPtr.Zero;
        public void Initialize() { }
        public void HandleEvent(string id, bool defaultEvent) { }
        public void UnhandleEvent(string id) { }

        public ContextMenu ContextMenu { get; set; }
        public bool AllowDrop { get; set; }
        public Color BackgroundColor { get; set; }
        public Cursor Cursor { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool HasFocus => false;
        public bool IsMouseCaptured => false;
        public Point Location { get; set; }
        public Size Size { get; set; } = new Size(-1, -1);
        public int Width { get => Size.Width; set => Size = new Size(value, Size.Height); }
        public int Height { get => Size.Height; set => Size = new Size(Size.Width, value); }
        public int TabIndex { get; set; }
        public bool TabStop { get; set; } = true;
        public string ToolTip { get; set; }
        public IEnumerable<string> SupportedPlatformCommands => Enumerable.Empty<string>();
        public IEnumerable<Control> VisualControls => Enumerable.Empty<Control>();

        public void AddGesture(Gesture item) { }
        public void RemoveGesture(Gesture item) { }
        public void ClearGestures() { }
        public bool CaptureMouse() => false;
        public void ReleaseMouseCapture() { }
        public void DoDragDrop(DataObject data, DragEffects allowedEffects, Image image, PointF cursorOffset) { }
        public void Focus() { }
        public Window GetNativeParentWindow() => null;
        /// <summary>
        /// Gives an empty size, where a real handler measures the control's content.
        /// </summary>
        public SizeF GetPreferredSize(SizeF availableSize) => SizeF.Empty;
        public void Invalidate(bool invalidateChildren) { }
        public void Invalidate(Rectangle rect, bool invalidateChildren) { }
        public void MapPlatformCommand(string systemCommand, Command command) { }
        public void OnPreLoad(EventArgs e) { }
        public void OnLoad(EventArgs e) { }
        public void OnLoadComplete(EventArgs e) { }
        public void OnUnLoad(EventArgs e) { }
        /// <summary>
        /// Both give the point unchanged, as if every control sat at the screen origin.
        /// </summary>
        public PointF PointFromScreen(PointF point) => point;
        public PointF PointToScreen(PointF point) => point;
        public void SetParent(Container oldParent, Container newParent) { }
        public void SuspendLayout() { }
        public void ResumeLayout() { }
        public void UpdateLayout() { }

        // Shared by text controls, panels and containers.
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Font Font { get; set; }
        public bool AlwaysShowMnemonic { get; set; }
        public bool UseMnemonic { get; set; }
        public Padding Padding { get; set; }
        public Size MinimumSize { get; set; }
        public Size ClientSize { get; set; }
        public bool RecurseToChildren => true;
    }

    class ApplicationHandler : ControlHandler, Application.IHandler
    {
        public Keys AlternateModifier => Keys.Alt;
        public Keys CommonModifier => Keys.Control;
        public string BadgeLabel { get; set; }
        public bool IsActive => true;
        public bool QuitIsSupported => false;
        public Theme Theme { get; set; }
        /// <summary>
        /// Both run the action at once on the calling thread; in Eto, AsyncInvoke queues it for the
        /// UI thread and returns without waiting.
        /// </summary>
        public void Invoke(Action action) => action();
        public void AsyncInvoke(Action action) => action();
        public void Attach(object context) { }
        public void OnMainFormChanged() { }
        public void Open(string url) { }
        public void Quit() { }
        public void Restart() { }
        /// <summary>
        /// Returns at once, while Eto's Run starts the main loop and blocks until the application
        /// quits.
        /// </summary>
        public void Run() { }
        public void RunIteration() { }
    }

    class DialogHandler : ControlHandler, Dialog.IHandler
    {
        public Control Content { get; set; }
        public Button DefaultButton { get; set; }
        public Button AbortButton { get; set; }
        public DialogDisplayMode DisplayMode { get; set; }
        public void InsertDialogButton(bool positive, int index, Button item) { }
        public void RemoveDialogButton(bool positive, int index, Button item) { }

        /// <summary>
        /// Returns as soon as ModalShown does, or at once when it is null; a real modal dialog
        /// blocks until it is closed.
        /// </summary>
        public void ShowModal() => EtoPlatform.ModalShown?.Invoke((Dialog)Widget);
        public Task ShowModalAsync() { ShowModal(); return Task.FromResult(0); }

        public bool AutoSize { get; set; }
        public Rectangle Bounds { get; set; }
        public Rectangle RestoreBounds => Bounds;
        public bool Closeable { get; set; } = true;
        public Icon Icon { get; set; }
        public float LogicalPixelSize => 1;
        public bool Maximizable { get; set; }
        public bool Minimizable { get; set; }
        public MenuBar Menu { get; set; }
        public bool MovableByWindowBackground { get; set; }
        public double Opacity { get; set; } = 1;
        public bool Resizable { get; set; }
        public Screen Screen => null;
        public bool ShowInTaskbar { get; set; }
        public string Title { get; set; }
        public ToolBar ToolBar { get; set; }
        public bool Topmost { get; set; }
        public WindowState WindowState { get; set; }
        public WindowStyle WindowStyle { get; set; }
        public void BringToFront() { }
        public void SendToBack() { }
        public void SetOwner(Window owner) { }
        /// <summary>
        /// Does nothing, so unlike a real window no Closing or Closed event is raised.
        /// </summary>
        public void Close() { }
    }

    class ButtonHandler : ControlHandler, Button.IHandler
    {
        public Image Image { get; set; }
        public bool ImageNextToText { get; set; }
        public ButtonImagePosition ImagePosition { get; set; }
    }

    class CheckBoxHandler : ControlHandler, CheckBox.IHandler
    {
        bool? isChecked = false;
        public bool ThreeState { get; set; }
        public bool? Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                ((CheckBox.ICallback)((ICallbackSource)Widget).Callback).OnCheckedChanged((CheckBox)Widget, EventArgs.Empty);
            }
        }
    }

    class TextAreaHandler : ControlHandler, TextArea.IHandler
    {
        public bool ReadOnly { get; set; }
        public bool Wrap { get; set; } = true;
        public bool AcceptsReturn { get; set; } = true;
        public bool AcceptsTab { get; set; } = true;
        public BorderType Border { get; set; }
        public int CaretIndex { get; set; }
        /// <summary>
        /// Setting SelectedText only stores it; in Eto it replaces the selected part of Text.
        /// </summary>
        public string SelectedText { get; set; }
        public Range<int> Selection { get; set; }
        public bool SpellCheck { get; set; }
        public bool SpellCheckIsSupported => false;
        public TextReplacements TextReplacements { get; set; }
        public TextReplacements SupportedTextReplacements => TextReplacements.None;
        public TextAlignment TextAlignment { get; set; }
        public int TextLength => Text?.Length ?? 0;
        public void Append(string text, bool scrollToCursor) => Text += text;
        public void ScrollTo(Range<int> range) { }
        public void ScrollToStart() { }
        public void ScrollToEnd() { }
        public void SelectAll() { }
    }

    class TableLayoutHandler : ControlHandler, TableLayout.IHandler
    {
        readonly HashSet<int> scaledColumns = new HashSet<int>(), scaledRows = new HashSet<int>();
        public Size Spacing { get; set; }
        public void CreateControl(int columns, int rows) { }
        public bool GetColumnScale(int column) => scaledColumns.Contains(column);
        public bool GetRowScale(int row) => scaledRows.Contains(row);
        public void SetColumnScale(int column, bool scale) { if (scale) scaledColumns.Add(column); else scaledColumns.Remove(column); }
        public void SetRowScale(int row, bool scale) { if (scale) scaledRows.Add(row); else scaledRows.Remove(row); }
        /// <summary>
        /// Places nothing: the handler keeps no controls, while a real one lays them out in the
        /// grid.
        /// </summary>
        public void Add(Control control, int x, int y) { }
        public void Move(Control control, int x, int y) { }
        public void Remove(Control control) { }
        public void Update() { }
    }
}
