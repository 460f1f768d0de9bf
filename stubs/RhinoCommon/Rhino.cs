// Plain stand-in for Rhino's RhinoCommon (namespace Rhino): the application's Idle event and the
// active document, written from what AntFarmGH and the other stand-ins call.
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public static class RhinoApp
    {
        public static event EventHandler Idle;

        // Host side: Rhino raises Idle when it has nothing else to do.
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }

    public sealed class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

        private RhinoDoc()
        {
            Objects = new ObjectTable();
            Groups = new GroupTable(Objects);
        }

        public ObjectTable Objects { get; }
        public GroupTable Groups { get; }
    }
}
