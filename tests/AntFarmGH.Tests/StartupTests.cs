/*
 * Checks what loading the plug-in does: the library info, the loading instruction, and the AntFarm
 * menu on the editor's main menu strip. It also drives that menu's Client Colour and About items
 * as a user would. Loading happens once, through a lazy value shared by all tests here.
 * AnswerColourDialog answers the modal colour dialog from a WinForms timer while PerformClick is
 * blocked.
 */
using System.Reflection;
using System.Windows.Forms;
using AntFarm.API;
using Grasshopper;
using Grasshopper.Kernel;
using Xunit;

namespace AntFarmGH.Tests
{
    public class StartupTests
    {
        // Grasshopper loads the plug-in once a process: PriorityLoad, then the canvas is created.
        private static readonly Lazy<(GH_LoadingInstruction Instruction, MenuStrip Strip)> Loaded = new(() =>
        {
            var instruction = new Startup().PriorityLoad();
            Instances.ShowDocumentEditor();
            // The strip is captured once, so every test reads the same menu instance.
            return (instruction, Instances.DocumentEditor.MainMenuStrip);
        });

        private static ToolStripMenuItem AntFarmMenu(string item)
        {
            Rhino.UI.EtoStandIn.Initialize();
            // Single fails if the AntFarm menu, or the item, appears more than once.
            var menu = Loaded.Value.Strip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "AntFarm");
            return menu.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item);
        }

        // Plays the user at Mono's colour dialog once it is open: types the colour into its Red, Green
        // and Blue boxes (Mono reads a box only after a key press in it), then clicks the button.
        private static IDisposable AnswerColourDialog(System.Drawing.Color colour, string button)
        {
            // OnKeyPress is protected, so it is reached through reflection.
            var keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            // Polls every 50 ms. The menu click blocks while the dialog is modal, and the timer
            // ticks from that dialog's message loop.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The last open modal form is taken as the dialog; until one opens, each tick does
                // nothing.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                // The timer is stopped before answering, so a later tick cannot answer a second
                // time.
                timer.Stop();
                var controls = dialog.Controls.Cast<Control>().ToList();
                foreach (var (label, value) in new[] { ("Red:", colour.R), ("Green:", colour.G), ("Blue:", colour.B) })
                {
                    var at = controls.OfType<Label>().Single(c => c.Text == label);
                    // A label's box is the nearest text box to its right on about the same row,
                    // with tops within 8 pixels.
                    var box = controls.OfType<TextBox>().Where(b => b.Left > at.Left && Math.Abs(b.Top - at.Top) < 8).OrderBy(b => b.Left).First();
                    // The '0' key press only marks the box as edited; the value itself is set
                    // through Text on the next line.
                    keyPress.Invoke(box, new object[] { new KeyPressEventArgs('0') });
                    box.Text = value.ToString();
                }
                controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            timer.Start();
            // Returning the timer lets the using block dispose of it after the click, which also
            // stops it if no dialog appeared.
            return timer;
        }

        [Fact]
        public void LoadingReportsTheLibraryAndAddsTheAntFarmMenu()
        {
            var info = new AntFarmGHInfo();
            Assert.Equal("AntFarmGH", info.Name);
            Assert.Equal("0.0.74", info.Version);
            Assert.Equal("0.0.74", info.AssemblyVersion);
            // Proceed tells Grasshopper to go on loading the plug-in.
            Assert.Equal(GH_LoadingInstruction.Proceed, Loaded.Value.Instruction);

            var menu = Assert.Single(Loaded.Value.Strip.Items.OfType<ToolStripMenuItem>(), i => i.Text == "AntFarm");
            // Exactly these two items, in this order.
            Assert.Equal(new[] { "AntFarm Client Colour", "About" }, menu.DropDownItems.OfType<ToolStripItem>().Select(i => i.Text));
        }

        [Fact]
        public void ClientColourChangesInAntFarmOnlyWhenTheDialogIsConfirmed()
        {
            var key = Constants.GetKey();
            var item = AntFarmMenu("AntFarm Client Colour");
            // AntFarm holds a colour the plug-in does not, so telling AntFarm on cancel would show.
            var held = new APIColour(255, 90, 80, 70);
            AntFarmAPI.ClientColourChange(key, held);

            // Cancelling after typing 40, 50, 60 must leave the held colour unchanged.
            using (AnswerColourDialog(System.Drawing.Color.FromArgb(40, 50, 60), "Cancel"))
                item.PerformClick();
            Assert.Equal(held, AntFarmAPI.ClientColour(key));

            using (AnswerColourDialog(System.Drawing.Color.FromArgb(10, 20, 30), "OK"))
                item.PerformClick();
            // OK stores the typed channels with alpha 255.
            Assert.Equal(new APIColour(255, 10, 20, 30), AntFarmAPI.ClientColour(key));
        }

        [Fact]
        public void AboutShowsNameAndBuildAndClosesOnClick()
        {
            // The last dialog is kept so a reference comparison can show that About opened a new
            // one.
            var previous = Rhino.UI.EtoStandIn.LastDialog;
            AntFarmMenu("About").PerformClick();

            var dialog = Rhino.UI.EtoStandIn.LastDialog;
            Assert.NotSame(previous, dialog);
            var texts = dialog.Children.OfType<Eto.Forms.Label>().Select(l => l.Text).ToList();
            Assert.Contains("AntFarm", texts);
            Assert.Contains("Build 0.0.74.0", texts);

            var closed = false;
            // Closed is hooked before a primary mouse down is sent through the dialog's Eto
            // callback; that click must close the dialog.
            dialog.Closed += (s, e) => closed = true;
            ((Eto.Forms.Control.ICallback)((Eto.ICallbackSource)dialog).Callback).OnMouseDown(dialog,
                new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, Eto.Drawing.PointF.Empty));
            Assert.True(closed);
        }
    }
}
