/*
 * Registers the plugin with the AntFarm API on first use and caches the returned key; GH_APIColour
 * is only assigned during that first registration.
 */
using AntFarm.API;
using Eto.Drawing;
using System;
using AntFarmGH.Components.Datatypes;

namespace AntFarmGH
{
    class Constants
    {
        static Guid APIKEY = Guid.Empty;
        internal static APIColour GH_APIColour;
        internal static Guid GetKey()
        {
            // Guid.Empty means "not yet registered", so if registration itself returned
            // Guid.Empty, the next call would register again.
            if (APIKEY == Guid.Empty)
            {
                try
                {
                    GH_APIColour= new APIColour(Eto.Drawing.Colors.Chartreuse);
                    return APIKEY = AntFarmAPI.PluginRegister("AntFarm Grasshopper", GH_APIColour);
                }
                catch(APIException e)
                {
                    // Callers see API registration failures only as AF_CD_Exception.
                    throw new AF_CD_Exception(e);
                }
            }
            else
            {
                return APIKEY;
            }
        }
    }
}
