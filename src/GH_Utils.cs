/*
 * Helpers for the Grasshopper components. They convert values between Grasshopper goo, Rhino
 * objects and the API's types, map API result codes onto Grasshopper message levels, and walk menu
 * strips. Most of the code validates category data: CheckUniqueCategoryInAttributes splits
 * category attributes into wrapper and API categories. CheckUniqueCategory first rejects property
 * types that share id and name but differ in base type, then compares every pair of same-named
 * categories. That comparison descends from CompareCategories through CompareCategoryElements and
 * CompareCategoryElementProperties down to single values. Every check returns nothing and reports
 * a problem by throwing AF_CD_Exception; the only shared state is one static Random.
 */
using AntFarmGH.Components.Datatypes;
using AntFarm.API.Types;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AntFarmGH
{
  internal class GH_Utils
  {
    // One generator for all calls: new ones made in quick succession share a time-based seed.
    private static readonly Random random = new Random();

    /// <summary>
    /// Builds a colour whose four channels, alpha included, are each drawn from 0 to 255, so the
    /// result may be partly or fully transparent; any exception raised on the way is rethrown as
    /// AF_CD_Exception with code Failed and the original as inner exception.
    /// </summary>
    internal static GH_Colour GetRandSystemColor()
    {
      try
      {
        return new GH_Colour(
          Color.FromArgb(
            Convert.ToByte(random.Next(256)),
            Convert.ToByte(random.Next(256)),
            Convert.ToByte(random.Next(256)),
            Convert.ToByte(random.Next(256))));
      }
      catch (Exception e)
      {
        throw new AF_CD_Exception(
          AF_CD_ExceptionCode.Failed,
          e.Message,
            e);
      }
    }

    /// <summary>
    /// Returns a new tree holding, under the same paths, only the non-null items of the input; the
    /// input tree is not changed.
    /// </summary>
    internal static DataTree<T> CleanTree<T>(
      DataTree<T> tree)
    {
      try
      {
        DataTree<T> result = new DataTree<T>();
        // Example: paths {0} = [a, null] and {1} = [null] give a result with only {0} = [a];
        // branch {1} is dropped, so the result can have fewer paths than the input.
        foreach (GH_Path k in tree.Paths)
        {
          List<T> objects = tree.Branch(k).Where(t => t != null).ToList<T>();
          if (objects.Count > 0)
            result.AddRange(objects, k);
        }

        return result;
      }
      catch (ArgumentNullException e)
      {
        // A null tree surfaces as ArgumentNullException and is rethrown as the component exception
        // type.
        throw new AF_CD_Exception(e);
      }
    }

    /// <summary>
    /// Flattens the strip into a list in depth-first order, each parent before its children.
    /// Top-level items of any kind are included, but below the top level only ToolStripMenuItem
    /// entries are followed and collected. As a side effect every nested menu item is unchecked,
    /// while top-level items keep their Checked state.
    /// </summary>
    internal static List<ToolStripItem> GetAllMenuItems(ToolStrip menuStrip)
    {
      List<ToolStripItem> items = new List<ToolStripItem>();
      foreach (ToolStripItem item in menuStrip.Items)
      {
        GetMenuItems(item, items);
      }
      return items;
    }

    /// <summary>
    /// Adds the item, then recurses into its drop-down entries. Separators and other non-menu
    /// entries inside a drop-down are neither added nor descended into.
    /// </summary>
    private static void GetMenuItems(
      ToolStripItem item,
      List<ToolStripItem> items)
    {
      items.Add(item);
      if (item is ToolStripMenuItem dropDownItem)
      {
        foreach (ToolStripItem subItem
          in dropDownItem.DropDownItems)
        {
          if (subItem is ToolStripMenuItem menuItem)
          {
            // Unchecking happens while collecting, so callers get the list back with every nested
            // menu item already cleared.
            menuItem.Checked = false;
            GetMenuItems(menuItem, items);
          }
        }
      }
    }

    /// <summary>
    /// Sets Checked on every menu item in the list and skips other strip items. Returns true when
    /// the loop finishes and false if any exception stops it, in which case the items before the
    /// failure keep their new state.
    /// </summary>
    internal static bool SetAllMenuItemsCheck(
      List<ToolStripItem> items, bool check)
    {
      try
      {
        foreach (ToolStripItem item in items)
        {
          if (item is ToolStripMenuItem menuItem)
            menuItem.Checked = check;
        }
        return true;
      }
      catch
      {
        return false;
      }
    }
    
    /// <summary>
    /// Maps each API result code to the component code of the same name; a value not listed falls
    /// back to None.
    /// </summary>
    internal static AF_CD_ExceptionCode ConvertAPIExceptionCodeToAF_CD_ExceptionCode(AntFarm.API.APIExceptionCode code) 
    {
      switch(code)
      {
        case AntFarm.API.APIExceptionCode.Canceled:
          return AF_CD_ExceptionCode.Canceled;
        case AntFarm.API.APIExceptionCode.Failed:
          return AF_CD_ExceptionCode.Failed;
        case AntFarm.API.APIExceptionCode.None:
          return AF_CD_ExceptionCode.None;
        case AntFarm.API.APIExceptionCode.Information:
          return AF_CD_ExceptionCode.Information;
        case AntFarm.API.APIExceptionCode.Exclamation:
          return AF_CD_ExceptionCode.Exclamation;
        case AntFarm.API.APIExceptionCode.Warning:
          return AF_CD_ExceptionCode.Warning;
        case AntFarm.API.APIExceptionCode.Success:
          return AF_CD_ExceptionCode.Success;
        default:
          return AF_CD_ExceptionCode.None;
      }
    }

    /// <summary>
    /// Maps component codes onto Grasshopper message levels: Failed becomes Error and Warning stays
    /// Warning. Exclamation, Information and Success all become Remark, while Canceled, None and
    /// any unlisted value become Blank, so they raise no visible message.
    /// </summary>
    internal static GH_RuntimeMessageLevel ConvertAF_CD_ExceptionCodeToGH_RuntimeMessageLevel(AF_CD_ExceptionCode code)
    {
      switch (code)
      {
        case AF_CD_ExceptionCode.Canceled:
          return GH_RuntimeMessageLevel.Blank;
        case AF_CD_ExceptionCode.Failed:
          return GH_RuntimeMessageLevel.Error;
        case AF_CD_ExceptionCode.None:
          return GH_RuntimeMessageLevel.Blank;
        case AF_CD_ExceptionCode.Exclamation:
          return GH_RuntimeMessageLevel.Remark;
        case AF_CD_ExceptionCode.Information:
          return GH_RuntimeMessageLevel.Remark;
        case AF_CD_ExceptionCode.Success:
          return GH_RuntimeMessageLevel.Remark;
        case AF_CD_ExceptionCode.Warning:
          return GH_RuntimeMessageLevel.Warning;
        default:
          return GH_RuntimeMessageLevel.Blank;
      }
    }

    /// <summary>
    /// Wraps a property value as goo for output. An API colour is first turned into a GH_Colour so
    /// it arrives as a colour rather than as a generic object; every other value, null included,
    /// goes straight to GH_Convert.ToGoo.
    /// </summary>
    internal static IGH_Goo ObjectToIGH_Goo(
      APIPropertyBaseType type,
      object value)
    {
      if (value != null)
      {
        switch(type)
        {
          case APIPropertyBaseType.Colour:
            {
              if (value is AntFarm.API.APIColour c)
              {
                return GH_Convert.ToGoo(new GH_Colour(c.ToDrawingColor()));
              }
              return GH_Convert.ToGoo(value);
            }
          default:
            {
              return GH_Convert.ToGoo(value);
            }
        }
      }
      else
        return GH_Convert.ToGoo(value);
    }

    /// <summary>
    /// Tries to express a Rhino object as Grasshopper geometry and reports success through the
    /// return value, setting geometricGoo to null on failure.
    /// </summary>
    internal static bool ConvertRhinoObjectToGeometricGoo(
      RhinoObject rhinoObject,
      out IGH_GeometricGoo geometricGoo)
    {
      // Direct conversion of the object's geometry covers ordinary curves, meshes, breps and
      // similar objects; block instances are handled below when it yields nothing.
      IGH_GeometricGoo geo =
        GH_Convert.ToGeometricGoo(rhinoObject.Geometry);
      if (geo != null)
      {
        geometricGoo = geo;
        return true;
      }
      else
      {
        if (rhinoObject is InstanceObject instance)
        {
          GH_GeometryGroup group =
            new GH_GeometryGroup();
          // For a block instance, each object of the block definition is converted on its own and
          // gathered into one group.
          foreach (RhinoObject obj in
            instance.InstanceDefinition.GetObjects())
          {
            IGH_GeometricGoo g =
              GH_Convert.ToGeometricGoo(obj);
            if (g != null)
              group.Objects.Add(g);
            else
            {
              // Objects that the general conversion rejects get a second try as curve or mesh;
              // anything else in the definition is left out of the group.
              if (obj is CurveObject c)
              {
                group.Objects.Add(new GH_Curve(c.CurveGeometry));
              }
              else if (obj is MeshObject m)
              {
                group.Objects.Add(new GH_Mesh(m.MeshGeometry));

              }
            }
          }
          // An instance whose definition yields no convertible object counts as a failure, not as
          // an empty group.
          if (group.Objects.Count > 0)
          {
            // The definition's geometry is placed where the instance is.
            geometricGoo = group.Transform(instance.InstanceXform);
            return true;

          }

          geometricGoo = null;
          return false;
        }
        else
        {
          geometricGoo = null;
          return false;
        }
      }
    }

    /// <summary>
    /// Collects the convertible members of a Rhino group into one geometry group. Members that
    /// cannot be converted are skipped, so an empty or unconvertible group gives an empty result
    /// rather than an error.
    /// </summary>
    internal static GH_GeometryGroup 
      ConvertGroupToGHGroup(Group group)
    {
      GH_GeometryGroup result = new GH_GeometryGroup();
      foreach (RhinoObject rhinoObject
        in AntFarm.API.AntFarmAPI.GetRhinoObjectsByGroup(group))
      {
        if (ConvertRhinoObjectToGeometricGoo(
          rhinoObject,
          out IGH_GeometricGoo geo))
          result.Objects.Add(geo);
      }
      return result;
    }

    /// <summary>
    /// Turns goo into a plain value of the kind the property base type asks for. Null goo, or a
    /// base type not covered by the switch, returns null. Goo of the wrong kind throws a casting
    /// error.
    /// </summary>
    internal static object IGH_GooToObject(
      APIPropertyBaseType type,
      IGH_Goo goo)
    {
      if (goo != null)
      {
        switch (type)
        {
          case APIPropertyBaseType.Bool:
            {
              // Accepts a real boolean or a string that Grasshopper can read as one;
              // GH_Conversion.Both permits both primary and secondary conversions.
              if (goo is GH_Boolean b)
                return b.Value;

              else if (goo is GH_String s &&
                GH_Convert.ToBoolean(s,
                out bool d, GH_Conversion.Both))
                return d;

              throw new AF_CD_Exception(
                AF_CD_ExceptionCode.Failed,
                "Property values casting error.");
            }
          case APIPropertyBaseType.Colour:
            {
              // Colour accepts only colour goo; there is no string fallback as for the other
              // types.
              if (goo is GH_Colour c)
                return new AntFarm.API.APIColour(c.Value);

              throw new AF_CD_Exception(
                AF_CD_ExceptionCode.Failed,
                "Property values casting error.");
            }
          case APIPropertyBaseType.DateTime:
            {
              // Dates come from time goo or from a string that Grasshopper can parse as a date.
              if (goo is GH_Time t)
                return t.Value;

              else if (goo is GH_String s &&
                GH_Convert.ToDate(s,
                out DateTime d, GH_Conversion.Both))
                return d;

              throw new AF_CD_Exception(
                AF_CD_ExceptionCode.Failed,
                "Property values casting error.");
            }
          case APIPropertyBaseType.Float:
            {
              // Floats come from number goo or a parsable string; integer goo is not accepted here
              // and ends in the casting error.
              if (goo is GH_Number n)
                return n.Value;

              else if (goo is GH_String s &&
                GH_Convert.ToDouble(s,
                out double d, GH_Conversion.Both))
                return d;

              throw new AF_CD_Exception(
                AF_CD_ExceptionCode.Failed,
                "Property values casting error.");
            }
          case APIPropertyBaseType.Int:
            {
              // Integers come from integer goo or a parsable string; number goo is not accepted
              // here.
              if (goo is GH_Integer i)
                return i.Value;

              else if (goo is GH_String s &&
                GH_Convert.ToInt32(s,
                out int d, GH_Conversion.Both))
                return d;

              throw new AF_CD_Exception(
                AF_CD_ExceptionCode.Failed,
                "Property values casting error.");
            }
          case APIPropertyBaseType.String:
            {
              // Only string goo is accepted; numbers are not turned into text here, unlike in
              // GetValues.
              if (goo is GH_String s)
                return s.Value;

              throw new AF_CD_Exception(
                AF_CD_ExceptionCode.Failed,
                "Property values casting error.");
            }
        }
      }
      return null;
    }

    /// <summary>
    /// Pairs values with attributes by position and converts each value to the type its attribute
    /// expects. Attributes beyond the end of the value list get no entry, and extra values are
    /// ignored. A value that cannot be converted leaves its attribute out of the result instead of
    /// failing.
    /// </summary>
    internal static Dictionary<AntFarm.API.APIAttribute, object>
      GetValues(
      List<IGH_Goo> values,
      List<AF_CD_Attribute> attributes)
    {
      try
      {
        Dictionary<
        AntFarm.API.APIAttribute, object> result
        = new Dictionary<
          AntFarm.API.APIAttribute, object>();
        for (int i = 0; i < attributes.Count; i++)
        {
          // Example: three attributes and two values yield at most two entries; the third
          // attribute is skipped.
          if (values.Count > i)
          {
            // A null value is stored as an explicit null entry, so callers can tell a cleared
            // attribute from a missing one.
            if (values[i] == null)
              result.Add(attributes[i].APIAttribute, null);
            else
            {
              switch (attributes[i].AttributeType)
              {
                case APIAttributeType.Text:
                  {
                    // Text accepts anything: non-string goo is stored as its ToString text.
                    if (values[i] is GH_String s)
                      result.Add(attributes[i].APIAttribute, s.Value);
                    else
                      result.Add(
                        attributes[i].APIAttribute, values[i].ToString());
                    break;
                  }
                case APIAttributeType.Boolean:
                  {
                    if (values[i] is GH_Boolean b)
                      result.Add(attributes[i].APIAttribute, b.Value);
                    else
                    {
                      // Boolean.TryParse accepts only "true" or "false", in any case, so a string
                      // such as "1" or "yes" leaves the attribute out.
                      if (values[i] is GH_String s && Boolean.TryParse(s.Value, out bool o))
                        result.Add(attributes[i].APIAttribute, o);
                    }
                    break;
                  }
                case APIAttributeType.Number:
                  {
                    if (values[i] is GH_Number n)
                      result.Add(attributes[i].APIAttribute, n.Value);
                    else
                    {
                      // Double.TryParse uses the current culture, so the decimal separator in the
                      // string must match it.
                      if (values[i] is GH_String s && Double.TryParse(s.Value, out double d))
                        result.Add(attributes[i].APIAttribute, d);
                    }
                    break;
                  }
                case APIAttributeType.Integer:
                  {
                    if (values[i] is GH_Integer o)
                      result.Add(attributes[i].APIAttribute, o.Value);
                    else
                    {
                      // Integer first tries the string's value, then the text of any other goo.
                      // Example: GH_String "12" is stored as 12, while text like "3.5" fails both
                      // parses and the attribute is left out.
                      if (values[i] is GH_String s && Int32.TryParse(s.Value, out int d))
                        result.Add(attributes[i].APIAttribute, d);
                      else if (Int32.TryParse(values[i].ToString(), out int r))
                        result.Add(attributes[i].APIAttribute, r);
                    }
                    break;
                  }
                case APIAttributeType.Custom:
                  {
                    // Custom stores number goo as a double but parsed strings and other goo as a
                    // float, so the stored type depends on the input goo.
                    if (values[i] is GH_Number n)
                      result.Add(attributes[i].APIAttribute, n.Value);
                    else
                    {
                      if (values[i] is GH_String s && Single.TryParse(s.Value, out float d))
                        result.Add(attributes[i].APIAttribute, d);
                      else if (Single.TryParse(values[i].ToString(), out float r))
                        result.Add(attributes[i].APIAttribute, r);
                    }
                    break;
                  }
                case APIAttributeType.Category:
                  {
                    // Category attributes accept only element goo and store the API element it
                    // wraps; any other input is left out.
                    if (values[i] is AF_CD_Element e)
                        result.Add(attributes[i].APIAttribute, e.APIElement);
                    break;
                  }
                case APIAttributeType.Time:
                  {
                    if (values[i] is GH_Time t)
                      result.Add(attributes[i].APIAttribute, t.Value);
                    else
                    {
                      // Time accepts time goo or a string that DateTime.TryParse can read in the
                      // current culture.
                      if (values[i] is GH_String s && DateTime.TryParse(s.Value, out DateTime d))
                        result.Add(attributes[i].APIAttribute, d);
                    }
                    break;
                  }
              }
            }
          }
        }
        return result;
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(
          e);
      }
      catch (ArgumentException e)
      {
        // Dictionary.Add throws ArgumentException when two attributes share the same APIAttribute
        // key; that case lands here and is rethrown as the component exception.
        throw new AF_CD_Exception(
          e);
      }
    }

    /// <summary>
    /// Checks each branch of the input separately for repeated names and throws naming the input
    /// parameter on the first branch that has any.
    /// </summary>
    internal static void CheckUniqueNameByBranch(
      GH_Structure<IGH_Goo> inputGoos, string inputParam)
    {
      for (int b = 0; b < inputGoos.PathCount; b++)
      {
        // A fresh list per branch means the same name in different branches is allowed. Example:
        // {0} = ["A", "A"] throws, while {0} = ["A"] and {1} = ["A"] pass.
        List<string> names = new List<string>();
        GH_Path path = inputGoos.Paths[b];
        List<IGH_Goo> inputGoosBranch = inputGoos.get_DataList(path);
        for (int ib = 0; ib < inputGoosBranch.Count; ib++)
        {
          // Strings count by value and the wrapper types by their name; goo of any other kind is
          // not counted, so it can never cause a duplicate.
          if (inputGoosBranch[ib] is GH_String s)
            names.Add(s.Value);
          else if (inputGoosBranch[ib] is
            AF_CD_Property p)
            names.Add(p.APIProperty.Name);
          else if (inputGoosBranch[ib] is
            AF_CD_PropertyType pt)
            names.Add(pt.APIPropertyType.Name);
          else if (inputGoosBranch[ib] is
            AF_CD_Element e)
            names.Add(e.APIElement.Name);
          else if (inputGoosBranch[ib] is
            AF_CD_Category c)
            names.Add(c.APICategory.Name);
          else if (inputGoosBranch[ib] is
            AF_CD_Attribute a)
            names.Add(a.Name);
        }
        // Names compare with ordinal, case-sensitive string equality, so "Wall" and "wall" count
        // as different.
        if (names.Distinct().Count() != names.Count)
          throw new AF_CD_Exception(
            AF_CD_ExceptionCode.Failed,
            "Input '" + inputParam + "' has duplicate items.");
      }
    }

    /// <summary>
    /// Throws when two properties in the list share a name; an empty list passes.
    /// </summary>
    internal static void CheckUniqueName(
      List<AF_CD_Property> properties)
    {
      List<string> names = new List<string>();
      foreach (AF_CD_Property property in properties)
      {
        names.Add(property.APIProperty.Name);
      }
      if (names.Distinct().Count() != names.Count)
        throw new AF_CD_Exception(
          AF_CD_ExceptionCode.Failed,
          "Input has duplicate items.");
    }
    /// <summary>
    /// Same rule as for properties, applied to element names.
    /// </summary>
    internal static void CheckUniqueName(
      List<AF_CD_Element> elements)
    {
      List<string> names = new List<string>();
      foreach (AF_CD_Element element in elements)
      {
        names.Add(element.APIElement.Name);
      }
      if (names.Distinct().Count() != names.Count)
        throw new AF_CD_Exception(
          AF_CD_ExceptionCode.Failed,
          "Input has duplicate items.");
    }

    /// <summary>
    /// Throws when two property types in the list share id and name but have different base types.
    /// Entries with the same id, name and base type are allowed, so repeats of one type pass. Each
    /// entry is tested against the whole list, itself included; matching itself is harmless because
    /// its own base type is equal.
    /// </summary>
    internal static void CheckForUniquePropertyType(
      List<AF_CD_PropertyType> propertyTypes)
    {
      foreach (AF_CD_PropertyType propertyType in propertyTypes)
      {
        if (propertyTypes.Any(p =>
        p.APIPropertyType.Id == propertyType.APIPropertyType.Id &&
        p.APIPropertyType.Name == propertyType.APIPropertyType.Name &&
        p.PropertyBaseType.BaseType != propertyType.PropertyBaseType.BaseType))
          throw new AF_CD_Exception(
            AF_CD_ExceptionCode.Failed,
            "PropertyTypes can not be of same name and different type.");
      }
    }
    /// <summary>
    /// Same rule as CheckForUniquePropertyType, applied directly to API property types.
    /// </summary>
    internal static void CheckForUniqueAPIPropertyType(
      List<AntFarm.API.APIPropertyType> propertyTypes)
    {
      foreach (AntFarm.API.APIPropertyType propertyType in propertyTypes)
      {
        if (propertyTypes.Any(p =>
        p.Id == propertyType.Id &&
        p.Name == propertyType.Name &&
        p.BaseType != propertyType.BaseType))
          throw new AF_CD_Exception(
            AF_CD_ExceptionCode.Failed,
            "PropertyTypes can not be of same name and different type.");
      }
    }

    /// <summary>
    /// Only attributes of type Category take part. Those that carry a wrapper category are checked
    /// among themselves, and the rest are checked through their API attribute's category. The two
    /// groups are never compared with each other.
    /// </summary>
    internal static void CheckUniqueCategoryInAttributes(
      List<AF_CD_Attribute> attributes)
    {
      try
      {
        List<AF_CD_Category> categories =
          new List<AF_CD_Category>();
        List<AntFarm.API.APICategory> apiCategories =
          new List<AntFarm.API.APICategory>();
        foreach (AF_CD_Attribute attribute in attributes)
        {
          if (attribute.AttributeType ==
            APIAttributeType.Category)
          {
            if (attribute.Category != null)
              categories.Add(attribute.Category);
            else
              apiCategories.Add(attribute.APIAttribute.Category);
          }
        }
        // The wrapper categories are checked first, so an error there is raised before the API
        // categories are looked at.
        GH_Utils.CheckUniqueCategory(categories);
        GH_Utils.CheckUniqueCategory(apiCategories);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// First checks property types across every property of every element of every category. Then,
    /// for each category that occurs more than once, it compares all categories with that name
    /// pairwise and throws on the first difference.
    /// </summary>
    internal static void CheckUniqueCategory(
      List<AF_CD_Category> categories)
    {
      try
      {
        CheckForUniquePropertyType(
          categories.SelectMany(c => c.Elements.SelectMany(e =>
          e.Properties.Select(p => p.PropertyType).ToList())).ToList());
        // Grouping uses the categories' own equality, but the comparison below collects by name,
        // so it gathers every category carrying that name.
        List<string> duplicateCategories =
          categories.GroupBy(c => c).Where(
            c => c.Count() > 1).Select(c => c.Key.APICategory.Name).ToList();

        foreach (string name in duplicateCategories)
        {
          List<AF_CD_Category> duplicates =
            new List<AF_CD_Category>(
              categories.
                FindAll(
                  c => c.APICategory.Name == name));
          // Each pair is compared once. Example: three categories named "Wall" give the pairs
          // (0,1), (0,2) and (1,2).
          for (int i = 0; i < duplicates.Count - 1; i++)
          {
            for (int j = i + 1; j < duplicates.Count; j++)
            {
              GH_Utils.CompareCategories(
                duplicates[i], duplicates[j]);
            }
          }
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }
    /// <summary>
    /// Same two-stage check as the wrapper overload, on API categories, where properties are read
    /// from each element's property dictionary values.
    /// </summary>
    internal static void CheckUniqueCategory(
      List<AntFarm.API.APICategory> categories)
    {
      try
      {
        CheckForUniqueAPIPropertyType(
          categories.SelectMany(c => c.GetElements().SelectMany(e =>
          e.Properties.Select(p => p.Value.PropertyType))).ToList());
        List<string> duplicateCategories =
          categories.GroupBy(c => c).Where(
            c => c.Count() > 1).Select(c => c.Key.Name).ToList();

        foreach (string name in duplicateCategories)
        {
          List<AntFarm.API.APICategory> duplicates =
            new List<AntFarm.API.APICategory>(
              categories.
                FindAll(
                  c => c.Name == name));
          for (int i = 0; i < duplicates.Count - 1; i++)
          {
            for (int j = i + 1; j < duplicates.Count; j++)
            {
              GH_Utils.CompareCategories(
                duplicates[i], duplicates[j]);
            }
          }
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }
    /// <summary>
    /// Two same-named categories must agree on id and element count. Each element of the first must
    /// match exactly one element of the second by name, and each matched pair is then compared in
    /// depth. The equal counts, together with the one-match rule, mean that the second category
    /// cannot hold extra names.
    /// </summary>
    private static void CompareCategories(
      AF_CD_Category category1, AF_CD_Category category2)
    {
      try
      {
        if (category1.APICategory.Id != category2.APICategory.Id)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Categories of same name but different id.");
        if (category1.Elements.Count != category2.Elements.Count)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Categories element count mismatch.");
        foreach (AF_CD_Element element1
          in category1.Elements)
        {
          List<AF_CD_Element> matchingElements =
            category2.Elements.FindAll(
              e => e.APIElement.Name ==
              element1.APIElement.Name);
          // A name that appears twice in the second category is reported before anything is
          // compared.
          if (matchingElements.Count > 1)
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element name '" +
              element1.APIElement.Name +
              " more than once in list.");
          if (matchingElements.Count == 0)
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element name '" +
              element1.APIElement.Name +
              " not in list.");

          // The element comparison throws on the first difference in id, property count or
          // property content.
          CompareCategoryElements(
            element1, matchingElements[0]);
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// API version of the category comparison with the same order of checks. Errors raised by the
    /// API while reading elements are rethrown as the component exception.
    /// </summary>
    private static void CompareCategories(
      AntFarm.API.APICategory category1,
      AntFarm.API.APICategory category2)
    {
      try
      {
        if (category1.Id != category2.Id)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Categories of same name but different id.");
        // GetElements is called again for each count and lookup, so the element lists are read
        // from the category each time rather than cached.
        if (category1.GetElements().Count != category2.GetElements().Count)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Categories element count mismatch.");
        foreach (AntFarm.API.APIElement element1
          in category1.GetElements())
        {
          List<AntFarm.API.APIElement> matchingElements =
            category2.GetElements().FindAll(
              e => e.Name ==
              element1.Name);
          if (matchingElements.Count > 1)
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element name '" +
              element1.Name +
              " more than once in list.");
          if (matchingElements.Count == 0)
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element name '" +
              element1.Name +
              " not in list.");

          CompareCategoryElements(
            element1, matchingElements[0]);
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AntFarm.API.APIException e)
      {
        throw new AF_CD_Exception(e);
      }
    }

    /// <summary>
    /// Checks a flat element list: property types across all elements first, then every pair of
    /// elements that share a name and occur more than once, property by property.
    /// </summary>
    internal static void CheckCategoryElements(
      List<AF_CD_Element> elements)
    {
      try
      {
        CheckForUniquePropertyType(
          elements.SelectMany(e =>
          e.Properties.Select(p => p.PropertyType)).ToList());
        List<string> duplicateElements =
          elements.GroupBy(e => e).Where(
            e => e.Count() > 1).Select(e => e.Key.APIElement.Name).ToList();

        foreach (string name in duplicateElements)
        {
          List<AF_CD_Element> duplicates =
            new List<AF_CD_Element>(
              elements.
                FindAll(
                  e => e.APIElement.Name == name));
          {
            for (int i = 0; i < duplicates.Count - 1; i++)
            {
              for (int j = i + 1; j < duplicates.Count; j++)
              {
                GH_Utils.CompareCategoryElements(
                  duplicates[i], duplicates[j]);
              }
            }
          }
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Two elements match when their ids and property counts are equal and each property of the
    /// first finds exactly one property of the same name in the second, with equal id, type and
    /// value.
    /// </summary>
    private static void CompareCategoryElements(
      AF_CD_Element element1, AF_CD_Element element2)
    {
      try
      {
        if (element1.APIElement.Id != element2.APIElement.Id)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Category element of same name but different id.");
        if (element1.Properties.Count != element2.Properties.Count)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Categories element property count mismatch.");
        foreach (AF_CD_Property property1 in element1.Properties)
        {
          // Lookup is by property name only; ids are compared afterwards in
          // CompareCategoryElementProperties.
          List<AF_CD_Property> matchingProperties =
            element2.Properties.FindAll(
              p => p.APIProperty.Name ==
              property1.APIProperty.Name);
          if (matchingProperties.Count > 1)
          {
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element property name '" +
              property1.APIProperty.Name +
              " more than once in list.");
          }
          if (matchingProperties.Count == 0)
          {
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element property name '" +
              property1.APIProperty.Name +
              " not in list.");
          }
          CompareCategoryElementProperties(
            property1, matchingProperties[0]);
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// API version of the element comparison. Properties are read from the values of each element's
    /// property dictionary and matched by name in the same way.
    /// </summary>
    private static void CompareCategoryElements(
      AntFarm.API.APIElement element1, AntFarm.API.APIElement element2)
    {

        if (element1.Id != element2.Id)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Category element of same name but different id.");
        if (element1.Properties.Count != element2.Properties.Count)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Categories element property count mismatch.");
        foreach (AntFarm.API.APIProperty property1 in element1.Properties.Values)
        {
          List<AntFarm.API.APIProperty> matchingProperties =
            element2.Properties.Values.ToList().FindAll(
              p => p.Name ==
              property1.Name);
          if (matchingProperties.Count > 1)
          {
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element property name '" +
              property1.Name +
              " more than once in list.");
          }
          if (matchingProperties.Count == 0)
          {
            throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Element property name '" +
              property1.Name +
              " not in list.");
          }
          CompareCategoryElementProperties(
            property1, matchingProperties[0]);
        }
    }

    /// <summary>
    /// Property-level counterpart of CheckCategoryElements: it checks the property types first,
    /// then compares every pair of same-named properties that occur more than once.
    /// </summary>
    private static void CheckCategoryElementProperties(
      List<AF_CD_Property> properties)
    {
      try
      {
        CheckForUniquePropertyType(
          properties.Select(p => p.PropertyType).ToList());
        List<string> duplicateProperties =
          properties.GroupBy(p => p).Where
          (p => p.Count() > 1).Select(
            p => p.Key.APIProperty.Name).ToList();

        foreach (string name in duplicateProperties)
        {
          List<AF_CD_Property> duplicates =
            new List<AF_CD_Property>(
              properties.
                FindAll(
                  p => p.APIProperty.Name == name));
          {
            for (int i = 0; i < duplicates.Count - 1; i++)
            {
              for (int j = i + 1; j < duplicates.Count; j++)
              {
                GH_Utils.CompareCategoryElementProperties(
                  duplicates[i], duplicates[j]);
              }
            }
          }
        }
      }
      catch (ArgumentNullException e)
      {
        throw new AF_CD_Exception(e);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Properties match when their ids, their property types and then their values agree; the value
    /// check uses the first property's base type for both values.
    /// </summary>
    private static void CompareCategoryElementProperties(
      AF_CD_Property property1, AF_CD_Property property2)
    {
      try
      {
        if (property1.APIProperty.Id != property2.APIProperty.Id)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Category element of same name but different id.");
        // Types are compared before values, so a base type mismatch is reported as a type error
        // rather than as a casting error on the values.
        CheckCategoryElementPropertyType(
          property1.PropertyType, property2.PropertyType);
        CheckCategoryElementPropertyValue(
          property1.PropertyType.PropertyBaseType.BaseType,
          property1.Value, property2.Value);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    private static void CompareCategoryElementProperties(
      AntFarm.API.APIProperty property1, AntFarm.API.APIProperty property2)
    {
      try
      {
        if (property1.Id != property2.Id)
          throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "Category element of same name but different id.");
        CheckCategoryElementPropertyType(
          property1.PropertyType, property2.PropertyType);
        CheckCategoryElementPropertyValue(
          property1.PropertyType.BaseType,
          property1.Value, property2.Value);
      }
      catch (AF_CD_Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Property types must agree on name, id and base type, checked in that order, so the first
    /// difference found decides the message.
    /// </summary>
    private static void CheckCategoryElementPropertyType(
      AF_CD_PropertyType propertyType1,
      AF_CD_PropertyType propertyType2)
    {
      if (propertyType1.APIPropertyType.Name !=
        propertyType2.APIPropertyType.Name)
        throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "PropertyType names unequal.");
      if (propertyType1.APIPropertyType.Id !=
        propertyType2.APIPropertyType.Id)
        throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "PropertyType ids unequal.");
      if (propertyType1.PropertyBaseType.BaseType !=
        propertyType2.PropertyBaseType.BaseType)
        throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "PropertyType base type unequal.");
    }

    /// <summary>
    /// Same three checks on API property types.
    /// </summary>
    private static void CheckCategoryElementPropertyType(
      AntFarm.API.APIPropertyType propertyType1,
      AntFarm.API.APIPropertyType propertyType2)
    {
      if (propertyType1.Name !=
        propertyType2.Name)
        throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "PropertyType names unequal.");
      if (propertyType1.Id !=
        propertyType2.Id)
        throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "PropertyType ids unequal.");
      if (propertyType1.BaseType !=
        propertyType2.BaseType)
        throw new AF_CD_Exception(
              AF_CD_ExceptionCode.Failed,
              "PropertyType base type unequal.");
    }

    /// <summary>
    /// Compares two values as the given base type. Both null counts as equal. Exactly one null, or
    /// values of the wrong runtime type, throw a casting error; values of the right type that
    /// differ throw an inequality error. A base type not covered by the switch passes without any
    /// check.
    /// </summary>
    private static void CheckCategoryElementPropertyValue(
      APIPropertyBaseType type,
      object value1, object value2)
    {
      if (value1 == null && value2 == null)
        return;
      switch (type)
      {
        case APIPropertyBaseType.Bool:
          {
            // A value must already be a boxed bool; a string such as "true" is not parsed here and
            // fails as a casting error.
            if (value1 is bool b1 &&
              value2 is bool b2)
            {
              if (b1.CompareTo(b2) != 0)
                throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values unequal.");
            }
            else
            {
              throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values casting error.");
            }
            break;
          }
        case APIPropertyBaseType.Colour:
          {
            if (value1 is AntFarm.API.APIColour c1 &&
              value2 is AntFarm.API.APIColour c2)
            {
              // Colours compare with the API colour type's own Equals.
              if (!c1.Equals(c2))
                throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values unequal.");
            }
            else
            {
              throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values casting error.");
            }
            break;
          }
        case APIPropertyBaseType.DateTime:
          {
            if (value1 is DateTime d1 &&
              value2 is DateTime d2)
            {
              if (d1.CompareTo(d2) != 0)
                throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values unequal.");
            }
            else
            {
              throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values casting error.");
            }
            break;
          }
        case APIPropertyBaseType.Float:
          {
            // Float values must be boxed doubles; a float or an int fails as a casting error.
            // CompareTo tests exact equality, so 0.1 + 0.2 and 0.3 count as unequal, while two NaN
            // values count as equal.
            if (value1 is double d1 &&
              value2 is double d2)
            {
              if (d1.CompareTo(d2) != 0)
                throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values unequal.");
            }
            else
            {
              throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values casting error.");
            }
            break;
          }
        case APIPropertyBaseType.Int:
          {
            // Int values must be boxed int; a long or a double with the same number fails as a
            // casting error.
            if (value1 is int i1 &&
              value2 is int i2)
            {
              if (i1.CompareTo(i2) != 0)
                throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values unequal.");
            }
            else
            {
              throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values casting error.");
            }
            break;
          }
        case APIPropertyBaseType.String:
          {
            if (value1 is string s1 &&
              value2 is string s2)
            {
              // String.CompareTo uses culture-sensitive comparison of the current culture, so
              // strings that culture treats as equal pass even if their characters differ.
              if (s1.CompareTo(s2) != 0)
                throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values unequal.");
            }
            else
            {
              throw new AF_CD_Exception(
                  AF_CD_ExceptionCode.Failed,
                  "Property values casting error.");
            }
            break;
          }
      }
    }
  }
}
