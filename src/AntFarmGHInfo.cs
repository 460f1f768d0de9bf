/*
 * Supplies Grasshopper with this plugin library's identity: its name, icon, description, author,
 * contact, versions and license. Each value is a fixed constant returned through GH_AssemblyInfo
 * overrides.
 */
using Grasshopper.Kernel;
using AntFarmGH.Properties;
using System.Drawing;
using System;

namespace AntFarmGH
{
    public class AntFarmGHInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "AntFarmGH";
            }
        }

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => Resources.AntFarm_24;


        public override string Description
        {
            get
            {
                return "Grasshopper Plugin for AntFarm Core";
            }
        }

        public override string AuthorName => "LorraVan Design";

        /// <summary>
        /// Both version properties return the same literal, so a release bump has to change the two
        /// together to keep them in step.
        /// </summary>
        public override string AssemblyVersion => "0.0.74";
        public override string Version => "0.0.74";

        public override GH_LibraryLicense AssemblyLicense => GH_LibraryLicense.opensource;
        
        public override GH_LibraryLicense License => GH_LibraryLicense.opensource;
        
        public override string AuthorContact => "https://lorravan.example/antfarm.html";

    }
}
