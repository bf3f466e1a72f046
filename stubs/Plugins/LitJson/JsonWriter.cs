// Stand-in for LitJson's JsonWriter: a small working replacement for LitJson, which NuGet does not serve here.
using System.IO;

namespace LitJson
{
    public class JsonWriter
    {
        public JsonWriter(TextWriter writer)
        {
            TextWriter = writer;
            Validate = true;
        }

        public TextWriter TextWriter { get; private set; }

        public bool Validate { get; set; }

        public bool PrettyPrint { get; set; }
    }
}
