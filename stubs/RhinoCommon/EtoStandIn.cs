// Plain stand-in for the Eto platform that Rhino's RhinoCommon provides (Rhino.UI): Eto.Forms needs a
// platform to create any control. Every handler Eto asks for is one DispatchProxy that keeps the
// property values set on it; nothing is drawn. A modal dialog paints its Drawables once and returns.
using System.ComponentModel;
using System.Reflection;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI
{
    public static class EtoStandIn
    {
        private static readonly StandInPlatform platform = new();

        // Host side: the last Eto dialog shown modally.
        public static Dialog LastDialog { get; private set; }

        // Host side, once per thread that creates Eto controls; later calls change nothing.
        public static void Initialize()
        {
            lock (platform)
            {
                if (Platform.Instance != platform) Platform.Initialize(platform);
                if (Application.Instance == null) new Application(platform) { UIThreadCheckMode = UIThreadCheckMode.None };
            }
        }

        internal static void ShowModal(Dialog dialog)
        {
            LastDialog = dialog;
            foreach (var drawable in dialog.Children.OfType<Drawable>())
            {
                var size = new Size(Math.Max(1, dialog.Width), Math.Max(1, dialog.Height));
                var graphics = new Graphics(new Bitmap(size, PixelFormat.Format32bppRgba));
                ((Drawable.ICallback)((ICallbackSource)drawable).Callback).OnPaint(drawable, new PaintEventArgs(graphics, new RectangleF(size)));
            }
        }

        internal static void Close(Window window)
        {
            var callback = (Window.ICallback)((ICallbackSource)window).Callback;
            var closing = new CancelEventArgs();
            callback.OnClosing(window, closing);
            if (!closing.Cancel) callback.OnClosed(window, EventArgs.Empty);
        }

        private sealed class StandInPlatform : Platform
        {
            private static readonly MethodInfo create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create));

            public StandInPlatform()
            {
                var types = typeof(Platform).Assembly.GetExportedTypes();
                var handlers = types.Where(t => t.IsInterface && t.IsNested && t.Name == "IHandler")
                    .Concat(types.Select(t => t.GetCustomAttribute<HandlerAttribute>(false)?.Type).Where(t => t != null && t.IsInterface))
                    .Where(t => !t.ContainsGenericParameters).Distinct();
                foreach (var handler in handlers)
                {
                    var make = create.MakeGenericMethod(handler, typeof(EtoStandInHandler));
                    Add(handler, () => make.Invoke(null, null));
                }
            }

            public override string ID => "RhinoStandIn";
            public override bool IsDesktop => true;
        }
    }

    // The one handler class: DispatchProxy implements whichever Eto handler interface is asked for.
    // It is public because the proxy type it generates derives from it in another assembly.
    public class EtoStandInHandler : DispatchProxy
    {
        private readonly Dictionary<string, object> values = new();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name;
            if (method.IsSpecialName && name.StartsWith("set_") && args.Length == 1)
            {
                values[name.Substring(4)] = args[0];
                return null;
            }
            if (method.IsSpecialName && name.StartsWith("get_") && args.Length == 0 && values.TryGetValue(name.Substring(4), out var value))
                return value;
            values.TryGetValue("Widget", out var widget);
            if (name == "ShowModal" && widget is Dialog dialog) EtoStandIn.ShowModal(dialog);
            else if (name == "Close" && widget is Window window) EtoStandIn.Close(window);
            var type = method.ReturnType;
            return type == typeof(string) ? "" : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
