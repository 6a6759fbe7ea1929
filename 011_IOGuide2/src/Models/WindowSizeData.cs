/*
 * Immutable width and height pair for Json.NET; the constructor parameter names match the get-only
 * properties so it can fill them.
 */
using Newtonsoft.Json;

namespace IOGuide2.Models
{
    [JsonObject(IsReference = false)]
    internal class WindowSizeData
    {
        public double Width { get; }
        public double Height { get; }

        public WindowSizeData(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}
