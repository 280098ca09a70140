/*
 * Holds three parallel groups of string values, each grouping a name, an opacity, a source and a
 * text, with no behaviour of its own.
 */
namespace AppMapDFv2.Controls
{
    public class BtnMaps
    {
        public string Name1 { get; set; }
        public string Opacity1 { get; set; }
        public string Source1 { get; set; }
        public string Text1 { get; set; }

        public string Name2 { get; set; }
        public string Opacity2 { get; set; }
        public string Source2 { get; set; }
        public string Text2 { get; set; }

        public string Name3 { get; set; }
        public string Opacity3 { get; set; }
        public string Source3 { get; set; }
        public string Text3 { get; set; }

    }
}
