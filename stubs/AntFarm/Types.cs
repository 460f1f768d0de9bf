// Working replacement of the AntFarm core (AntFarm.API), written for the AntFarmGH plug-in:
// enums, exception, data events and colour.

namespace AntFarm.API.Types
{
    public enum APIAttributeType { None = 0, Text, Number, Integer, Boolean, Time, Category, Geometric, Custom, Referenced, Data }

    public enum APIGeometricAttributeType { Undefined = 0, Length, Area, Volume, Perimeter, CenterX, CenterY, CenterZ }

    public enum APIPropertyBaseType { Bool, Colour, DateTime, Float, Int, String }
}

namespace AntFarm.API.Events
{
    public enum APIEventType
    {
        AF_RecipientActive, AF_RecipientInactive, AF_RecipientClose, AF_EditEnd,
        ContextChanged, DatasetLoaded, DatasetSaved, DataSetRemoved,
        AttributeCreated, AttributeUpdated, AttributeActivated,
        CategoryCreated, CategoryUpdated, CategoryActivated,
        ElementAttributeSet, ElementAttributeUnset, ElementPlaced, ElementUpdated, ModelReset
    }

    public static class APIEvent
    {
        public delegate void APIEventHandler(object sender, APIEventArgs e);
    }

    public class APIEventArgs : EventArgs
    {
        public APIEventArgs(APIEventType eventType, string name, Guid id)
        {
            EventType = eventType;
            Name = name;
            Id = id;
        }

        public APIEventType EventType { get; }
        // Name and Id of the item the event is about.
        public string Name { get; }
        public Guid Id { get; }

        public override string ToString() => $"{EventType}:{Name}";
    }
}

namespace AntFarm.API
{
    public enum APIExceptionCode { None, Canceled, Success, Warning, Failed, Information, Exclamation }

    [Serializable]
    public class APIException : Exception
    {
        public APIException(APIExceptionCode code, string message) : base(message) { Code = code; }

        public APIException(APIExceptionCode code, string message, Exception inner) : base(message, inner) { Code = code; }

        public APIExceptionCode Code { get; }
    }

    [Serializable]
    public class APIColour
    {
        public APIColour(byte a, byte r, byte g, byte b) { A = a; R = r; G = g; B = b; }

        public APIColour(System.Drawing.Color colour) : this(colour.A, colour.R, colour.G, colour.B) { }

        public APIColour(Eto.Drawing.Color colour) : this((byte)colour.Ab, (byte)colour.Rb, (byte)colour.Gb, (byte)colour.Bb) { }

        public APIColour(Grasshopper.Kernel.Types.GH_Colour colour) : this(colour.Value) { }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public System.Drawing.Color ToDrawingColor() => System.Drawing.Color.FromArgb(A, R, G, B);

        internal APIColour Copy() => new APIColour(A, R, G, B);

        public override bool Equals(object obj) => obj is APIColour c && c.A == A && c.R == R && c.G == G && c.B == B;

        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;

        // #AARRGGBB, the form the SQL tables hold.
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}
