/*
 * Adds an AntFarm menu to Grasshopper's document editor. PriorityLoad runs when the assembly
 * loads, hooks canvas creation and lets loading continue; once a canvas exists, the menu is built
 * with a client-colour entry and an About entry. The colour entry edits the shared API colour and
 * reports the change to the AntFarm API.
 */
using System;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.UI;

namespace AntFarmGH
{
    public class Startup : GH_AssemblyPriority
    {
        private Grasshopper.GUI.GH_DocumentEditor editor;
        public Startup() {
        }
        public override GH_LoadingInstruction PriorityLoad()
        {
            Instances.CanvasCreated += OnCanvasCreated;
            return GH_LoadingInstruction.Proceed;
        }

        /// <summary>
        /// Runs on each canvas creation event, and each run appends another AntFarm menu to the
        /// editor's main strip.
        /// </summary>
        private void OnCanvasCreated(GH_Canvas canvas)
        {
            editor = Instances.DocumentEditor;
            PopulateAntFarmMenu(editor.MainMenuStrip);
            editor.Update();
        }

        private void PopulateAntFarmMenu(MenuStrip menuStrip)
        {
            ToolStripMenuItem itemGlobalAntFarm = new ToolStripMenuItem("AntFarm");

            itemGlobalAntFarm.DropDownItems.Add(new ToolStripMenuItem("AntFarm Client Colour", Properties.Resources.ColourWheel, OnAFAPIColourClick));

            itemGlobalAntFarm.DropDownItems.Add(new ToolStripMenuItem("About", Properties.Resources.AntFarm_24, OnAFAboutClick));

            menuStrip.Items.Add(itemGlobalAntFarm);
        }

        private void OnAFAPIColourClick(object sender, EventArgs e)
        {
            var apiColour = Constants.GH_APIColour;
            Color4f colour = Color4f.FromArgb(apiColour.A, apiColour.R, apiColour.G, apiColour.B);
            // The colour dialog opens on the current colour with alpha editing enabled. The
            // channels are written back and sent to the API only when the user confirms.
            if (Dialogs.ShowColorDialog(ref colour, true))
            {
                Constants.GH_APIColour.A = colour.AsSystemColor().A;
                Constants.GH_APIColour.B = colour.AsSystemColor().B;
                Constants.GH_APIColour.G = colour.AsSystemColor().G;
                Constants.GH_APIColour.R = colour.AsSystemColor().R;
                AntFarm.API.AntFarmAPI.ClientColourChange(Constants.GetKey(), Constants.GH_APIColour);
            }
        }

        private void OnAFAboutClick(object sender, EventArgs e)
        {
            UI.AboutDialog dialog = new UI.AboutDialog();
            dialog.ShowModal(Instances.EtoDocumentEditor);
        }
    }
}
