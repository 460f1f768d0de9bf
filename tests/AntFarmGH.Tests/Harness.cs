using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AntFarmGH.Tests
{
    /// <summary>
    /// Plays Grasshopper's part for the tests: a canvas with its document, wires, menus and outputs.
    /// </summary>
    internal static class Harness
    {
        static Harness()
        {
            Rhino.UI.EtoStandIn.Initialize();
            Instances.ShowDocumentEditor();
        }

        internal static GH_Document NewDocument()
        {
            Rhino.UI.EtoStandIn.Initialize();
            return Instances.ActiveCanvas.Document = new GH_Document();
        }

        /// <summary>Runs a check (a static method) in a new application domain, where AntFarm's store is empty.</summary>
        internal static void InNewDomain(CrossAppDomainDelegate check)
        {
            var domain = AppDomain.CreateDomain(Unique("empty"), null, AppDomain.CurrentDomain.SetupInformation);
            try { domain.DoCallBack(new DomainCheck { Check = check }.Run); }
            finally { AppDomain.Unload(domain); }
        }

        /// <summary>Carries a failed check's message out of its domain (xunit's exceptions do not cross).</summary>
        [Serializable]
        private sealed class DomainCheck
        {
            internal CrossAppDomainDelegate Check;

            internal void Run()
            {
                try { Check(); }
                catch (Exception e) { throw new Exception(e.Message); }
            }
        }

        internal static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        internal static T Add<T>(this GH_Document doc, T obj) where T : IGH_DocumentObject
        {
            doc.AddObject(obj, false);
            return obj;
        }

        /// <summary>Feeds a component input from a generic parameter holding the values at {0}.</summary>
        internal static Param_GenericObject Feed(this GH_Document doc, GH_Component component, int input, params object[] values)
        {
            var source = doc.Add(new Param_GenericObject());
            source.SetPersistentData(values);
            component.Params.Input[input].AddSource(source);
            return source;
        }

        /// <summary>Feeds a component input with one branch per path.</summary>
        internal static Param_GenericObject FeedTree(this GH_Document doc, GH_Component component, int input, params (GH_Path Path, object[] Values)[] branches)
        {
            var source = doc.Add(new Param_GenericObject());
            foreach (var (path, values) in branches)
                source.PersistentData.AppendRange(values.Select(v => v as IGH_Goo ?? GH_Convert.ToGoo(v)), path);
            component.Params.Input[input].AddSource(source);
            return source;
        }

        internal static void Wire(GH_Component from, int output, GH_Component to, int input)
            => to.Params.Input[input].AddSource(from.Params.Output[output]);

        internal static IGH_Structure Tree(this GH_Component component, int output) => component.Params.Output[output].VolatileData;

        internal static List<T> Out<T>(this GH_Component component, int output)
            => component.Tree(output).AllData(true).Cast<T>().ToList();

        internal static IList<string> Errors(this GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Error);

        internal static IList<string> Warnings(this GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Warning);

        /// <summary>Opens the component's context menu and clicks the item of that text.</summary>
        internal static void Click(this GH_Component component, string text)
        {
            var menu = new ContextMenuStrip();
            component.AppendMenuItems(menu);
            IEnumerable<ToolStripMenuItem> All(ToolStripItemCollection items)
                => items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(All(i.DropDownItems)));
            All(menu.Items).First(i => i.Text == text).PerformClick();
        }
    }
}
