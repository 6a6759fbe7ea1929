/*
 * Stand-in for AvalonDock's layout serializer: writes which contents (by ContentId) each pane of the manager's
 * layout holds, in order, with their selection and visibility, and reads that back by moving the contents into
 * those panes and rebuilding the view. Panes are matched by their order in the layout.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AvalonDock.Layout;

namespace AvalonDock.Layout.Serialization
{
    public class XmlLayoutSerializer
    {
        private readonly DockingManager _manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            _manager = manager;
        }

        public void Serialize(Stream stream) => ToXml().Save(stream);

        public void Serialize(TextWriter writer) => ToXml().Save(writer);

        public void Deserialize(Stream stream) => FromXml(XDocument.Load(stream));

        public void Deserialize(TextReader reader) => FromXml(XDocument.Load(reader));

        private ILayoutContainer[] Panes => _manager.Layout.Descendents().Where(x => x is LayoutAnchorablePane || x is LayoutDocumentPane).Cast<ILayoutContainer>().ToArray();

        /// <summary>
        /// Writes only pane membership, order, selection and visibility; AvalonDock's serializer
        /// also keeps the panel tree, pane sizes and floating windows.
        /// </summary>
        private XDocument ToXml()
            => new XDocument(new XElement("Layout", Panes.Select(pane => new XElement("Pane",
                pane.Children.OfType<LayoutContent>().Select(c => new XElement("Content",
                    new XAttribute("ContentId", c.ContentId ?? string.Empty),
                    new XAttribute("IsSelected", c.IsSelected),
                    new XAttribute("IsVisible", c.IsVisible)))))));

        /// <summary>
        /// AvalonDock builds and installs a new layout from the file; this keeps the existing panes
        /// and only moves contents already in the layout between them.
        /// </summary>
        private void FromXml(XDocument document)
        {
            var panes = Panes;
            var contents = _manager.Layout.Descendents().OfType<LayoutContent>().ToArray();
            foreach (var (paneElement, pane) in document.Root.Elements("Pane").Zip(panes, (e, p) => (e, p)))
            {
                foreach (var element in paneElement.Elements("Content"))
                {
                    var content = contents.FirstOrDefault(x => x.ContentId == (string)element.Attribute("ContentId"));
                    if (content == null)
                    {
                        continue;
                    }
                    content.IsSelected = (bool)element.Attribute("IsSelected");
                    content.IsVisible = (bool)element.Attribute("IsVisible");
                    if (pane is LayoutAnchorablePane anchorablePane && content is LayoutAnchorable anchorable)
                    {
                        anchorablePane.Children.Remove(anchorable);
                        anchorablePane.Children.Add(anchorable);
                    }
                    else if (pane is LayoutDocumentPane documentPane)
                    {
                        documentPane.Children.Remove(content);
                        documentPane.Children.Add(content);
                    }
                }
            }
            _manager.Rebuild();
        }
    }
}
