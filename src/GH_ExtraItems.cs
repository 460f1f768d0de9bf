/*
 * Tab and panel names for the plugin; callers use ToString, so renaming a member changes its
 * visible label.
 */
using System;
using Grasshopper.GUI;
using Grasshopper;
using Grasshopper.GUI.Canvas;

namespace AntFarmGH
{
    internal enum GrasshopperCategories
    {
        AntFarm
    }
    internal enum GrasshopperSubCategories
    {
        DataSet,
        Data,
        Attribute,
        Category,
        Query,
        DataAnalysis,
        ClusterAnalysis,
        Params,
        Geometry
    }
	
}
