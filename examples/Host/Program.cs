// Plays Grasshopper's part on the stand-ins: loads the built plug-in from its path, starts it,
// builds the toolbar, then wires, solves and bakes a short definition and prints what it gives.
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

// Loads a Grasshopper plug-in assembly from the first argument or a default build path, makes its
// dependencies resolve from the same folder, and creates one instance of each concrete type that
// has a parameterless constructor in order to print its library info, priority-load results and
// toolbar entries. Once the document editor is shown, the plug-in's menu and the canvas document
// become available, and local functions add components to that document, wire them and print their
// outputs and messages. The exit code is 1 when any error or warning message was printed,
// otherwise 0.
var path = Path.GetFullPath(args.Length > 0 ? args[0] : "src/bin/Debug/net48/AntFarmGH.dll");
// Like Grasshopper, the host finds a plug-in's own dependencies beside it.
AppDomain.CurrentDomain.AssemblyResolve += (_, e) =>
{
    // AssemblyName keeps only the simple name of the requested assembly, dropping its version,
    // culture and key, so a request for "X, Version=…" looks for X.dll next to the plug-in;
    // returning null leaves the load to fail in the usual way.
    var file = Path.Combine(Path.GetDirectoryName(path), new AssemblyName(e.Name).Name + ".dll");
    return File.Exists(file) ? Assembly.LoadFrom(file) : null;
};
var plugin = Assembly.LoadFrom(path);
// Every later Activator.CreateInstance call uses the parameterless constructor, so this filter
// keeps only types it can build; if any type fails to load, GetTypes throws and the run stops
// here.
var types = plugin.GetTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();

// 1. What the library reports, then the priority loaders.
foreach (var info in types.Where(typeof(GH_AssemblyInfo).IsAssignableFrom).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)))
    Console.WriteLine($"Library: {info.Name} {info.Version} - {info.Description} - {info.AuthorName} - {info.License}");
foreach (var priority in types.Where(typeof(GH_AssemblyPriority).IsAssignableFrom).Select(t => (GH_AssemblyPriority)Activator.CreateInstance(t)))
    Console.WriteLine($"PriorityLoad: {priority.PriorityLoad()}");

// 2. The editor and its canvas; the plug-in fills its menu when the canvas is created.
Instances.ShowDocumentEditor();
// Single throws when no top-level menu item, or more than one, has the text "AntFarm", so a
// missing menu ends the run.
var menu = Instances.DocumentEditor.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "AntFarm");
Console.WriteLine("AntFarm menu: " + string.Join(", ", menu.DropDownItems.OfType<ToolStripItem>().Select(i => i.Text)));

// 3. Every component and parameter, as the toolbar makes them.
foreach (var obj in types.Where(typeof(IGH_DocumentObject).IsAssignableFrom).Select(t => (IGH_DocumentObject)Activator.CreateInstance(t)))
    Console.WriteLine($"Toolbar: {obj.Category} /{obj.SubCategory} / {obj.Name} ({obj.Exposure})");

// 4. A short definition on the canvas's document.
var doc = Instances.ActiveCanvas.Document;
// If no component of that name exists in the plug-in, GetType returns null and CreateInstance then
// throws.
GH_Component Add(string typeName)
{
    var component = (GH_Component)Activator.CreateInstance(plugin.GetType("AntFarmGH.Components." + typeName));
    doc.AddObject(component, false);
    return component;
}
// Invoke takes one array element per argument, so the values are wrapped in an outer array to
// arrive as the single params argument; Source(new Param_String(), "Kitchen", "Bath") gives the
// parameter two values.
T Source<T>(T param, params object[] values) where T : IGH_Param
{
    param.GetType().GetMethod("SetPersistentData").Invoke(param, new object[] { values });
    doc.AddObject(param, false);
    return param;
}
// The menu strip is built only so the component can add its items; First throws when no item has
// exactly that text.
void ClickMenu(GH_Component component, string text)
{
    var strip = new ContextMenuStrip();
    component.AppendMenuItems(strip);
    strip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == text).PerformClick();
}
var failed = false;
// Each output prints one line per data path, with the branch items joined by " | ", followed by
// the component's errors, warnings and remarks; remarks alone leave failed false.
void Print(params GH_Component[] components)
{
    foreach (var component in components)
    {
        Console.WriteLine($"{component.Name}:");
        foreach (var output in component.Params.Output)
            foreach (var p in output.VolatileData.Paths)
                Console.WriteLine($"  {output.Name} {p}: " + string.Join(" | ", output.VolatileData.get_Branch(p).Cast<object>()));
        foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
            foreach (var message in component.RuntimeMessages(level))
            {
                Console.WriteLine($"  {level}: {message}");
                failed |= level != GH_RuntimeMessageLevel.Remark;
            }
    }
}

// Input indexes are positional, so this wiring depends on the order in which each component
// registers its inputs.
var attributeType = Add("AF_GH_AttributeTypeConstruct");
ClickMenu(attributeType, "Text");
var attribute = Add("AF_GH_AttributeConstruct");
attribute.Params.Input[0].AddSource(Source(new Param_String(), "Room"));
attribute.Params.Input[1].AddSource(attributeType.Params.Output[0]);
var settings = Add("AF_GH_DataSetSettingConstruct");
var dataSet = Add("AF_GH_DataSetConstruct");
dataSet.Params.Input[0].AddSource(Source(new Param_String(), "Rooms"));
dataSet.Params.Input[1].AddSource(settings.Params.Output[0]);
dataSet.Params.Input[2].AddSource(attribute.Params.Output[0]);
dataSet.Params.Input[3].AddSource(Source(new Param_Point(), new Point3d(0, 0, 0), new Point3d(4, 3, 0)));
dataSet.Params.Input[4].AddSource(Source(new Param_String(), "Kitchen", "Bath"));
doc.NewSolution(true);
Print(attributeType, attribute, settings, dataSet);

// The id list passed in is not kept, and the object count is read only after RaiseIdle, so it
// includes whatever runs at idle.
dataSet.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
RhinoApp.RaiseIdle();
Console.WriteLine($"Baked and committed; Rhino objects: {RhinoDoc.ActiveDoc.Objects.Count()}");

var list = Add("AF_GH_DataSetList");
var get = Add("AF_GH_DataSetDeconstruct");
get.Params.Input[0].AddSource(list.Params.Output[0]);
var query = Add("AF_GH_DataSetQuery");
// The query reads the table by the name "Rooms" given to the data set above, so it relies on that
// data set having been baked first.
query.Params.Input[0].AddSource(Source(new Param_String(), "SELECT * FROM Rooms"));
doc.NewSolution(false);
Print(list, get, query);
// The value returned by the top-level statements becomes the process exit code.
return failed ? 1 : 0;
