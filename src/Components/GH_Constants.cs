/*
 * Holds the display strings for AntFarm component inputs and outputs, grouped by concept as a
 * name, a short nickname and descriptions. Separate Input and Output wording is given where a port
 * accepts either an object or its name. Being const, each value is inlined wherever it is used, so
 * a change takes effect only after the referencing code is rebuilt.
 */
namespace AntFarmGH.Components
{
    internal class GH_Constants
    {
        /// <summary>
        /// This is the label pair for a name port. Its visible name, DataSetName, matches the
        /// wording of the ...DescriptionName strings below.
        /// </summary>
        internal const string NameName = "DataSetName";
        internal const string NameNickName = "N";
        internal const string DataSetName = "DataSet";
        internal const string DataSetNickName = "D";
        internal const string DataSetDescription = "AntFarm DataSet";
        internal const string DataSetDescriptionName = "AntFarm DataSet DataSetName";
        /// <summary>
        /// The Input wording names both forms a port accepts, an object or its name, while the
        /// Output wording names only the object.
        /// </summary>
        internal const string DataSetDescriptionInput = "AntFarm DataSet or DataSetName";
        internal const string DataSetDescriptionOutput = "AntFarm DataSet";

        internal const string CategoryName = "Category";
        internal const string CategoryNickName = "C";
        internal const string CategoryDescription = "AntFarm Category";
        internal const string CategoryDescriptionName = "AntFarm Category DataSetName";
        internal const string CategoryDescriptionInput = "AntFarm Category or DataSetName";
        internal const string CategoryDescriptionOutput = "AntFarm Category";
        internal const string CategoryColourName = "Colour";
        /// <summary>
        /// The Category, Element and DataSet colour ports all use the name Colour with the ○
        /// nickname, so they look alike on a component.
        /// </summary>
        internal const string CategoryColourNickName = "○";
        internal const string CategoryColourDescription = "AntFarm Category Display Colour";

        internal const string ElementName = "Element";
        internal const string ElementNickName = "E";
        internal const string ElementDescription = "AntFarm Element";
        internal const string ElementDescriptionName = "AntFarm Element DataSetName";
        internal const string ElementDescriptionInput = "AntFarm Element or DataSetName";
        internal const string ElementDescriptionOutput = "AntFarm Element";
        internal const string ElementColourName = "Colour";
        internal const string ElementColourNickName = "○";
        internal const string ElementColourDescription = "AntFarm Element Display Colour";

        internal const string DataSetSettingName = "Setting";
        internal const string DataSetSettingNickName = "S";
        internal const string DataSetSettingDescriptionInput = "AntFarm DataSet Setting";
        internal const string DataSetSettingDescriptionOutput = "AntFarm DataSet Setting";
        internal const string DataSetSettingColourName = "Colour";
        internal const string DataSetSettingColourNickName = "○";
        internal const string DataSetSettingColourDescription = "AntFarm DataSet Display Colour";
        internal const string DataSetSettingRowHeightName = "RowHeight";
        internal const string DataSetSettingRowHeightNickName = "R";
        internal const string DataSetSettingRowHeightDescription = "Height of AntFarm DataSet DataRow";
        /// <summary>
        /// ObjectTypeNickName and ObjectNickName are both O, so a component showing both would show
        /// two O ports.
        /// </summary>
        internal const string DataSetSettingObjectTypeName = "ObjectType";
        internal const string DataSetSettingObjectTypeNickName = "O";
        internal const string DataSetSettingObjectTypeDescription = "AntFarm DataSet object type";
        internal const string DataSetSettingIsClosedName = "IsClosed";
        internal const string DataSetSettingIsClosedNickName = "Cl";
        internal const string DataSetSettingIsClosedDescription = "Is closed in AntFarm DataSet";
        /// <summary>
        /// Its nickname P matches PropertyNickName, so the two would share a label if shown
        /// together.
        /// </summary>
        internal const string DataSetSettingPopulateUserStringsName = "Populate UserStrings";
        internal const string DataSetSettingPopulateUserStringsNickName = "P";
        internal const string DataSetSettingPopulateUserStringsDescription = "Populate UserStrings based in AntFarm data";

        internal const string DataSetAttributeName = "Attribute";
        internal const string DataSetAttributeNickName = "A";
        internal const string DataSetAttributeDescription = "AntFarm Attribute";
        internal const string DataSetAttributeDescriptionInput = "AntFarm Attribute or DataSetName";
        internal const string DataSetAttributeDescriptionOutput = "AntFarm Attribute";
        /// <summary>
        /// The three Attribute Type description strings are identical. In the Attribute group, by
        /// contrast, the Input wording also accepts a name.
        /// </summary>
        internal const string DataSetAttributeTypeName = "Attribute Type";
        internal const string DataSetAttributeTypeNickName = "AT";
        internal const string DataSetAttributeTypeDescription = "AntFarm Attribute Type";
        internal const string DataSetAttributeTypeDescriptionInput = "AntFarm Attribute Type";
        internal const string DataSetAttributeTypeDescriptionOutput = "AntFarm Attribute Type";
        /// <summary>
        /// These are the labels for ports that carry geometry stored in a DataSet and for a generic
        /// object output.
        /// </summary>
        internal const string GeometryName = "Geometry";
        internal const string GeometryNickName = "G";
        internal const string GeometryDescription = "Geometry stored in AntFarm DataSet";
        internal const string ObjectName = "Object";
        internal const string ObjectNickName = "O";
        internal const string ObjectDescription = "Object output";

        /// <summary>
        /// The Property Type and Property groups follow the same six-string pattern as Category and
        /// Element: name, nickname, plain description, and the Name, Input and Output wordings.
        /// </summary>
        internal const string PropertyTypeName = "Property Type";
        internal const string PropertyTypeNickName = "PT";
        internal const string PropertyTypeDescription = "AntFarm Property Type";
        internal const string PropertyTypeDescriptionName = "AntFarm Property Type DataSetName";
        internal const string PropertyTypeDescriptionInput = "AntFarm Property Type or DataSetName";
        internal const string PropertyTypeDescriptionOutput = "AntFarm Property Type";

        internal const string PropertyName = "Property";
        internal const string PropertyNickName = "P";
        internal const string PropertyDescription = "AntFarm Property";
        internal const string PropertyDescriptionName = "AntFarm Property DataSetName";
        internal const string PropertyDescriptionInput = "AntFarm Property or DataSetName";
        internal const string PropertyDescriptionOutput = "AntFarm Property";
        internal const string PropertyValueName = "Property Value";
        internal const string PropertyValueNickName = "V";
        internal const string PropertyValueDescription = "Value stored on Property";

        /// <summary>
        /// Base Type names a property type's underlying base type, the same notion read through
        /// PropertyBaseType.BaseType when attributes build API properties.
        /// </summary>
        internal const string PropertyBaseTypeName = "Base Type";
        internal const string PropertyBaseTypeNickName = "BT";
        internal const string PropertyBaseTypeDescription = "AntFarm Property Base Type";

        /// <summary>
        /// ValuesNickName repeats V from PropertyValueNickName, so the two ports are told apart
        /// only by their full names.
        /// </summary>
        internal const string ValuesName = "Values";
        internal const string ValuesNickName = "V";
        internal const string ValuesDescription = "Values stored in AntFarm DataSet";
    }
}
