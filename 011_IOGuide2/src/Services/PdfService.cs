/*
 * Builds a PDF report of a project with MigraDoc and saves it with PdfSharp. SaveAs defines the
 * styles first and then appends sections in a fixed order: a title page, a project overview, five
 * pages for each network adapter and a project-wide inquiry list. Each page method builds a table
 * whose widest column takes whatever width the fixed columns leave. Rows are filled through shared
 * helpers that indent names by level and put an icon in front of them. Footers are added last,
 * over every section that exists by then.
 */
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Managers;
using IOGuide2.Utilities;
using IOGuide2.View.Controls;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Shapes;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using PdfSharp.Fonts;
using System.Linq;

namespace IOGuide2.Services
{
    public class PdfService : DocumentService<Document>, IPdfService
    {
        /// <summary>
        /// Counted in space characters, not points: AddIconParagraph inserts level times this many
        /// blanks before a name, and this many again when there is no icon.
        /// </summary>
        private const int ROW_LEVEL_INDENT = 3;
        private const int ICON_WIDTH = 8; //point
        private const int ICON_HEIGHT = 8; //point
        
        public string TagIcon { get; }
        public string InputIcon { get; }
        public string OutputIcon { get; }

        /// <summary>
        /// Row shadings for the table header, adapter rows and I/O module rows, each lighter than
        /// the one before.
        /// </summary>
        private static readonly Color s_tableHeaderBackground = new Color(255, 255, 128);
        private static readonly Color s_NABackground = new Color(255, 255, 192);
        private static readonly Color s_IOBackground = new Color(255, 255, 240);

        /// <summary>
        /// Standard file dialog filter, with the description before the bar and the pattern after
        /// it.
        /// </summary>
        public override string FileFilter { get; } = $"PDF files (*.pdf)|*.pdf;";

        /// <summary>
        /// The fonts, set up once: Windows' own under Windows, else (and for families Windows' resolver doesn't know)
        /// the TrueType files installed on the machine.
        /// </summary>
        static PdfService()
        {
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            // Runs in the static constructor, so the resolver is in place before any instance
            // renders a document.
            GlobalFontSettings.FallbackFontResolver = new InstalledFontResolver(
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts");
        }

        public PdfService(IImageService imageService, ISettingsService settingsService, VirtualNAListView virtualNAListView) :
            base(imageService, settingsService, virtualNAListView)
        {
            // The three icons are converted to strings once per service. A missing resource leaves
            // the property null, and AddIconParagraph then writes blank space where the icon would
            // be.
            TagIcon = AppManager.This.GetResource<System.Windows.Media.Imaging.BitmapImage>("TagIcon")?.ToBase64String();
            InputIcon = AppManager.This.GetResource<System.Windows.Media.Imaging.BitmapImage>("InputIcon")?.ToBase64String();
            OutputIcon = AppManager.This.GetResource<System.Windows.Media.Imaging.BitmapImage>("OutputIcon")?.ToBase64String();
        }

        public override void SaveAs(Project project, string path)
        {
            // A new document is built on every call, so nothing from an earlier save carries over.
            Document document = new Document();
            // メタデータ
            document.Info.Title = project.Name;

            // ドキュメントスタイルを定義する
            DocumentStyleDefine(document, _settingsService.Settings);

            
            TitlePage(document, project);
            ProjectOverviewPage(document, project);

            // Adapter pages are numbered from 1 for the headers. For example, the first adapter's
            // five pages are all built with index 1, before any page of the second adapter.
            for (int i = 0; i < project.NAList.Count; i++)
            {
                SolmetorNA na = project.NAList[i];
                NetworkAdapterOverviewPage(document, i + 1, na);
                ImageViewPage(document, i + 1, na);
                AddressMapPage(document, i + 1, na);
                ParametersPage(document, i + 1, na);
                InquiryPage(document, i + 1, na);
            }

            ProjectInquiryPage(document, project);

            //ページフッター
            AddPageFooters(document);

            // RenderDocument lays out the whole document in memory, and only Save writes the file
            // to path.
            PdfDocumentRenderer pdfDocRenderer = new PdfDocumentRenderer { Document = document };
            pdfDocRenderer.RenderDocument();
            pdfDocRenderer.PdfDocument.Save(path);
        }

        private void TitlePage(Document document, Project project)
        {
            // Each page is a separate section, so each one starts on a new page.
            Section section = document.AddSection();
            //タイトル　
            Paragraph title = section.AddParagraph("IOGuide2 Project Report");
            title.Format.Alignment = ParagraphAlignment.Center;
            title.Format.Font.Size = 30;
            title.Format.Font.Bold = true;

            // The large space after the title pushes the name and date block toward the bottom of
            // the page.
            title.Format.SpaceBefore = "6cm";
            title.Format.SpaceAfter = "13cm";

            Unit paragraphSpace = 10;

            Paragraph projectName = section.AddParagraph();
            projectName.Format.SpaceAfter = paragraphSpace;
            projectName.AddFormattedText("Project Name", TextFormat.Bold);
            projectName.AddTab();
            projectName.AddTab();
            projectName.AddText(project.Name);

            Paragraph createdDate = section.AddParagraph();
            createdDate.Format.SpaceAfter = paragraphSpace;
            // "Date" gets one tab more than "Project Name" to make up for its shorter label.
            createdDate.AddFormattedText("Date", TextFormat.Bold);
            createdDate.AddTab();
            createdDate.AddTab();
            createdDate.AddTab();
            // A date field is filled in when the document is rendered, so it shows the date of the
            // save, not a date stored in the project.
            createdDate.AddDateField("yyyy/MM/dd");
        }

        protected override void ProjectOverviewPage(Document document, Project project)
        {
            string header = GetProjectHeader();

            // Usable width between the page margins, in points, from GetDocumentWidth.
            double cellWidth = GetDocumentWidth(document);

            Section section = document.AddSection();
            this.AddHeaderParagraph(section, header);

            Table table = section.AddTable();
            table.Style = "Table";
            double segmentWidth = 0;

            // The Name column is added with width 0 and sized further down, once the fixed columns
            // have been summed.
            table.AddColumn(0);
            //ModelName
            Column column = table.AddColumn(70);
            segmentWidth += column.Width.Point;

            //Description
            column = table.AddColumn(200);
            segmentWidth += column.Width.Point;

            //Name
            table.Columns[0].Width = cellWidth - segmentWidth;


            //header row
            Row row = table.AddRow();
            // A heading-format row is repeated at the top of every page the table spills onto.
            row.HeadingFormat = true;
            row.Shading.Color = s_tableHeaderBackground;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph().AddFormattedText(TextDictionary["Name"], TextFormat.Bold);
            row.Cells[1].AddParagraph().AddFormattedText(TextDictionary["ModelName"], TextFormat.Bold);
            row.Cells[2].AddParagraph().AddFormattedText(TextDictionary["Description"], TextFormat.Bold);

            // Rows alternate per adapter: the adapter row, then one indented row for each module
            // in its expansion slots, in slot order.
            foreach (var na in project.NAList)
            {
                AddNARow(table, na);
                foreach (var io in na.IOExpansionSlot)
                    AddIORow(table, io);
            }

            //border for selected area
            SetTableBorder(table);
        }

        protected override void NetworkAdapterOverviewPage(Document document, int index, SolmetorNA na)
        {
            double cellWidth = GetDocumentWidth(document);

            Section section = document.AddSection();
            this.AddHeaderParagraph(section, GetNetworkAdapterHeader(index));

            Table table = section.AddTable();
            table.Style = "Table";
            // Key/value table: a 125pt label column, with the value column taking the rest of the
            // usable width.
            Column column = table.AddColumn(125);
            column.Shading.Color = s_NABackground;
            column = table.AddColumn(cellWidth - 125);
            column.Shading.Color = s_NABackground;

            //3 rows
            table.AddRow();
            table.AddRow();
            table.AddRow();

            table.Rows[0].Cells[0].AddParagraph().AddFormattedText(TextDictionary["Name"], TextFormat.Bold);
            table.Rows[1].Cells[0].AddParagraph().AddFormattedText(TextDictionary["Description"], TextFormat.Bold);
            table.Rows[2].Cells[0].AddParagraph().AddFormattedText(TextDictionary["Communication"], TextFormat.Bold);

            table.Rows[0].Cells[1].AddParagraph(na.Name);
            table.Rows[1].Cells[1].AddParagraph(na.Description);
            table.Rows[2].Cells[1].AddParagraph(na.CommBus.ToString());
            SetTableBorder(table);


            // An empty paragraph gives vertical space between the two tables.
            section.AddParagraph();

            //Table
            double segmentWidth = 0;
            // Same layout as the project overview table, but limited to this one adapter and its
            // modules.
            table = section.AddTable();
            table.Style = "Table";

            table.AddColumn(0);
            //ModelName
            Column column1 = table.AddColumn(70);
            segmentWidth += column1.Width.Point;

            //Description
            column1 = table.AddColumn(200);
            segmentWidth += column1.Width.Point;

            //Name
            table.Columns[0].Width = cellWidth - segmentWidth;


            //header row
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = s_tableHeaderBackground;
            row.Format.Alignment = ParagraphAlignment.Center;

            row.Cells[0].AddParagraph().AddFormattedText(TextDictionary["Name"], TextFormat.Bold);
            row.Cells[1].AddParagraph().AddFormattedText(TextDictionary["ModelName"], TextFormat.Bold);
            row.Cells[2].AddParagraph().AddFormattedText(TextDictionary["Description"], TextFormat.Bold);

            AddNARow(table, na);

            foreach (var io in na.IOExpansionSlot)
                AddIORow(table, io);

            SetTableBorder(table);

            section.AddParagraph();
        }

        protected override void ImageViewPage(Document document, int index, SolmetorNA na)
        {
            Section section = document.AddSection();
            AddHeaderParagraph(section, GetImageViewHeader(index));
            //Module size
            Paragraph paragraph;
            paragraph = section.AddParagraph();
            paragraph.Style = "SubHeader";
            // The module size goes on one sub-heading line in the form "label : size".
            paragraph.AddText(TextDictionary["ModuleSize"] + " : ");
            paragraph.AddText(GetModuleSize(na));

            // The image of the adapter's list view is passed to MigraDoc as an encoded string, not
            // as a file path.
            section.AddImage(GetNAListViewImage(na).ToBase64String());
        }

        protected override void AddressMapPage(Document document, int index, SolmetorNA na)
        {
            double segmentWidth = 0;
            double cellWidth = GetDocumentWidth(document);

            Section section = document.AddSection();
            AddHeaderParagraph(section, GetAddressMapHeader(index));

            Table table = section.AddTable();
            table.Style = "Table";

            //Name
            table.AddColumn();
            //Type
            Column column = table.AddColumn(50);
            segmentWidth += column.Width.Point;

            //Channel
            column = table.AddColumn(35);
            segmentWidth += column.Width.Point;

            //InputWord
            column = table.AddColumn(90);
            segmentWidth += column.Width.Point;

            //OutputWord
            column = table.AddColumn(90);
            segmentWidth += column.Width.Point;
            
            table.Columns[0].Width = cellWidth - segmentWidth;


            //header row
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = s_tableHeaderBackground;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph().AddFormattedText(TextDictionary["Name"], TextFormat.Bold);
            row.Cells[1].AddParagraph().AddFormattedText(TextDictionary["Type"], TextFormat.Bold);
            row.Cells[2].AddParagraph().AddFormattedText(TextDictionary["Channel"], TextFormat.Bold);
            row.Cells[3].AddParagraph().AddFormattedText(TextDictionary["InputWord"], TextFormat.Bold);
            row.Cells[4].AddParagraph().AddFormattedText(TextDictionary["OutputWord"], TextFormat.Bold);

            //NA
            row = table.AddRow();
            row.Shading.Color = s_NABackground;
            row.Format.Alignment = ParagraphAlignment.Center;


            Paragraph paragraph = row.Cells[0].AddParagraph();
            //--Icon
            paragraph.Format.Alignment = ParagraphAlignment.Left;
            System.Windows.Media.Imaging.BitmapImage icon = _imageService.GetIcon(na);
            // Level 0 means no indent before the icon. Module rows use level 1, their input and
            // output images level 2 and channels level 3.
            AddIconParagraph(paragraph, 0, GetModuleName(na), icon.ToBase64String());
            row.Cells[1].AddParagraph(na.Series);


            //IO
            foreach (var io in na.IOExpansionSlot)
            {
                Row ioRow = table.AddRow();
                ioRow.Shading.Color = s_IOBackground;
                ioRow.Format.Alignment = ParagraphAlignment.Center;

                paragraph = ioRow.Cells[0].AddParagraph();
                //--Icon
                paragraph.Format.Alignment = ParagraphAlignment.Left;

                System.Windows.Media.Imaging.BitmapImage iconImage = _imageService.GetIcon(io);
                AddIconParagraph(paragraph, 1, GetModuleName(io), iconImage.ToBase64String());

                ioRow.Cells[1].AddParagraph(io.Series);

                if (io.Input != null)
                    AddAddressMapIODataRow(table, io.Input);

                if (io.Output != null)
                    AddAddressMapIODataRow(table, io.Output);
            }
            SetTableBorder(table);
        }

        protected override void ParametersPage(Document document, int index, SolmetorNA na)
        {
            double cellWidth = GetDocumentWidth(document);

            Section section = document.AddSection();
            this.AddHeaderParagraph(section, GetParametersHeader(index));

            Table table = section.AddTable();
            table.Style = "Table";
            // Parameter names and values share the width equally.
            table.AddColumn(cellWidth / 2);
            table.AddColumn(cellWidth / 2);

            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = s_tableHeaderBackground;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph().AddFormattedText(TextDictionary["Name"], TextFormat.Bold);
            row.Cells[1].AddParagraph().AddFormattedText(TextDictionary["Value"], TextFormat.Bold);

            // The adapter's block comes first, then a block for each module, each block being a
            // merged title row followed by its listed parameters.
            AddNAParameterRow(table, na);
            foreach (var io in na.IOExpansionSlot)
                AddIOParameterRow(table, io);

            SetTableBorder(table);
        }

        protected override void InquiryPage(Document document, int index, SolmetorNA na)
        {
            double cellWidth = GetDocumentWidth(document);

            Section section = document.AddSection();
            this.AddHeaderParagraph(section, GetInquiryHeader(index));

            Table table = section.AddTable();
            table.Style = "Table";
            Column column;
            // The No, ModelName and Quantity columns are fixed at 30 + 70 + 50 = 150pt, and
            // Description gets the remainder.
            double segmentWidth = 0;
            //No
            column = table.AddColumn(30);
            segmentWidth += column.Width.Point;

            //ModelName
            column = table.AddColumn(70);
            segmentWidth += column.Width.Point;

            //Quantity
            column = table.AddColumn(50);
            segmentWidth += column.Width.Point;

            //Description
            column = table.AddColumn();
            column.Width = cellWidth - segmentWidth;

            //header row
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = s_tableHeaderBackground;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph().AddFormattedText(TextDictionary["No"], TextFormat.Bold);
            row.Cells[1].AddParagraph().AddFormattedText(TextDictionary["ModelName"], TextFormat.Bold);
            row.Cells[2].AddParagraph().AddFormattedText(TextDictionary["Quantity"], TextFormat.Bold);
            row.Cells[3].AddParagraph().AddFormattedText(TextDictionary["Description"], TextFormat.Bold);

            // Items are built by SolutionManager for this adapter alone. ProjectInquiryPage builds
            // the same table from items for the whole project.
            var itemlist = SolutionManager.This.GetInquiryItems(na);
            foreach (var item in itemlist)
            {
                AddInquiryItemRow(table, item);
            }

            SetTableBorder(table);
        }

        protected override void ProjectInquiryPage(Document document, Project project)
        {
            double cellWidth = GetDocumentWidth(document);

            Section section = document.AddSection();
            this.AddHeaderParagraph(section, GetProjectInquiryHeader());

            Table table = section.AddTable();
            table.Style = "Table";
            Column column;
            double segmentWidth = 0;
            //No
            column = table.AddColumn(30);
            segmentWidth += column.Width.Point;

            //ModelName
            column = table.AddColumn(70);
            segmentWidth += column.Width.Point;

            //Quantity
            column = table.AddColumn(50);
            segmentWidth += column.Width.Point;

            //Description
            column = table.AddColumn();
            column.Width = cellWidth - segmentWidth;

            //header row
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = s_tableHeaderBackground;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph().AddFormattedText(TextDictionary["No"], TextFormat.Bold);
            row.Cells[1].AddParagraph().AddFormattedText(TextDictionary["ModelName"], TextFormat.Bold);
            row.Cells[2].AddParagraph().AddFormattedText(TextDictionary["Quantity"], TextFormat.Bold);
            row.Cells[3].AddParagraph().AddFormattedText(TextDictionary["Description"], TextFormat.Bold);

            // Same table layout as InquiryPage, but the items come from the whole project rather
            // than from one adapter.
            var itemlist = SolutionManager.This.GetInquiryItems(project);
            foreach (var item in itemlist)
            {
                AddInquiryItemRow(table, item);
            }

            SetTableBorder(table);
        }

        private void SetIconStyle(Image image)
        {
            // A null image is ignored, so callers can pass a result straight through.
            if (image != null)
            {
                image.Width = ICON_WIDTH;
                image.Height = ICON_HEIGHT;
                // Placed relative to its paragraph, so the icon stays inline with the text of the
                // table cell.
                image.RelativeVertical = RelativeVertical.Paragraph;
            }
        }

        private void DocumentStyleDefine(Document document, IOGuide2.Core.Models.Settings config)
        {
            // TemplateのStyleを変更可能
            Style style = document.Styles["Normal"];
            style.Font.Size = 9;
            // The font family comes from the user settings. "Table" and "SubHeader" are based on
            // Normal, so they inherit it unless they override it.
            style.Font.Name = config.FontFamily;


            //--Table----
            Style tableStyle = document.Styles.AddStyle("Table", "Normal");
            tableStyle.Font.Size = 9;
            tableStyle.ParagraphFormat.SpaceAfter = 1;
            tableStyle.ParagraphFormat.SpaceBefore = 1;

            //--Header----
            Style headerStyle = document.Styles["Heading1"];
            headerStyle.Font.Size = 16;
            headerStyle.Font.Bold = true;
            headerStyle.ParagraphFormat.SpaceBefore = 0;
            headerStyle.ParagraphFormat.SpaceAfter = "2mm";


            //--SubHeader----
            Style subHeaderStyle = document.Styles.AddStyle("SubHeader", "Normal");
            subHeaderStyle.Font.Size = 12;
            subHeaderStyle.Font.Bold = true;
            subHeaderStyle.ParagraphFormat.SpaceBefore = "5mm";
            subHeaderStyle.ParagraphFormat.SpaceAfter = 0;
        }

        private Paragraph AddHeaderParagraph(Section section, string header)
        {
            // The header paragraph is returned for callers that want to adjust it further; the
            // callers here ignore it.
            Paragraph paragraph = section.AddParagraph();
            paragraph.Style = "Heading1";
            paragraph.AddText(header);

            return paragraph;
        }

        private static void AddPageFooters(Document document)
        {
            int sectionCount = document.Sections.Count;
            for (int index = 0; index < sectionCount; index++)
            {
                // Each section gets its own primary footer, because a footer belongs to a section
                // and every page here is a separate section.
                Paragraph paragraph = document.Sections[index].Footers.Primary.AddParagraph();
                paragraph.Format.Alignment = ParagraphAlignment.Center;
                // The page and total-page fields are resolved at render time. On the third of
                // twelve pages the footer reads "3 of 12".
                paragraph.AddPageField();
                paragraph.AddText(" of ");
                paragraph.AddNumPagesField();
            }
        }

        private void AddNARow(Table table, SolmetorNA na)
        {
            Row row = table.AddRow();
            row.VerticalAlignment = VerticalAlignment.Center;
            row.Shading.Color = s_NABackground;

            Paragraph paragraph = row.Cells[0].AddParagraph();
            System.Windows.Media.Imaging.BitmapImage icon = _imageService.GetIcon(na);
            // Adapter rows use level 0, so the icon sits at the left edge of the cell.
            this.AddIconParagraph(paragraph, 0, GetModuleName(na), icon.ToBase64String());
            row.Cells[1].AddParagraph().AddText(na.ModelName);
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[2].AddParagraph().AddText(na.Description);
        }

        private void AddIORow(Table table, SolmetorIO io)
        {
            Row row = table.AddRow();
            row.VerticalAlignment = VerticalAlignment.Center;
            // I/O rows get a little extra top padding compared with adapter rows.
            row.TopPadding = 1.5;
            row.Shading.Color = s_IOBackground;

            var paragraph = row.Cells[0].AddParagraph();
            System.Windows.Media.Imaging.BitmapImage icon = _imageService.GetIcon(io);
            this.AddIconParagraph(paragraph, 1, GetModuleName(io), icon.ToBase64String());

            row.Cells[1].AddParagraph().AddText(io.ModelName);
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            // A null description becomes an empty string, so the cell still gets its text.
            row.Cells[2].AddParagraph().AddText(io.Description ?? "");
        }

        private void AddAddressMapIODataRow(Table table, IOImage image)
        {
            Row row = table.AddRow();
            row.Format.Alignment = ParagraphAlignment.Center;
            // The row centres its cells, but Name is set back to the left so that the indent and
            // icon line up from the cell's edge.
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].AddParagraph().AddText(image.GetChannelType());

            var paragraph = row.Cells[0].AddParagraph();

            //入力アドレス
            if (image is InputImage)
            {
                AddIconParagraph(paragraph, 2, image.DisplayName, InputIcon);
                row.Cells[3].AddParagraph().AddText(image.WordAddress);
            }
            //出力アドレス
            else if (image is OutputImage)
            {
                AddIconParagraph(paragraph, 2, image.DisplayName, OutputIcon);
                row.Cells[4].AddParagraph().AddText(image.WordAddress);
            }

            //Channelの配列ループ
            foreach (var channel in image.Children.Cast<ICommParam>())
                AddAddressMapChannelRow(table, image, channel);
        }

        private void AddAddressMapChannelRow(Table table, IOImage image, ICommParam channel)
        {
            Row row = table.AddRow();
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;

            var paragraph =  row.Cells[0].AddParagraph();
            AddIconParagraph(paragraph, 3, channel.Name, TagIcon);

            //Indexとアドレス算出
            int chIndex = image.Children.IndexOf(channel);
            int wordOffset = image.AddressList[chIndex];
            // The absolute word address is worked out from the image's base address and the
            // channel's offset; the text format comes from IOImage.GetWordAddress.
            string wordAddress = IOImage.GetWordAddress(image.Address, wordOffset);

            row.Cells[1].AddParagraph().AddText(channel.GetChannelType());
            // The printed channel number is the zero-based position, so the first channel shows 0.
            row.Cells[2].AddParagraph().AddText(chIndex.ToString());

            if (image is InputImage)
            {
                row.Cells[3].AddParagraph().AddText(wordAddress);
            }
            else if (image is OutputImage)
            {
                row.Cells[4].AddParagraph().AddText(wordAddress);
            }
        }

        private void AddInquiryItemRow(Table table, InquiryItem item)
        {
            Row row = table.AddRow();
            row.VerticalAlignment = VerticalAlignment.Center;

            // Row.Index counts the header row as 0, so the first item is numbered 1, the second 2,
            // and so on.
            row.Cells[0].AddParagraph(row.Index.ToString()).Format.Alignment = ParagraphAlignment.Center;
            row.Cells[1].AddParagraph(item.ModelName).Format.Alignment = ParagraphAlignment.Center;
            // The quantity cell shows the item's RawValue as text.
            row.Cells[2].AddParagraph(item.RawValue.ToString()).Format.Alignment = ParagraphAlignment.Center;
            row.Cells[3].AddParagraph().AddText(item.Description);
        }

        private void AddIconParagraph(Paragraph paragraph, int level, string value, string icon = null)
        {
            // Level 0 adds no leading blanks. At level 2, 2 × 3 = 6 blanks come before the icon.
            if (level > 0)
                paragraph.AddSpace(level * ROW_LEVEL_INDENT);

            // With no icon, three blanks take its place. A level-2 name without an icon is
            // therefore preceded by 6 + 3 + 1 = 10 blanks.
            if (string.IsNullOrEmpty(icon))
                paragraph.AddSpace(ROW_LEVEL_INDENT);
            else
            {
                Image image = paragraph.AddImage(icon);
                this.SetIconStyle(image);
            }

            // One blank separates the icon, or the blanks in its place, from the name.
            paragraph.AddSpace(1);
            paragraph.AddText(value);
        }

        private void AddNAParameterRow(Table table, SolmetorNA na)
        {
            var icon = _imageService.GetIcon(na);
            Row row = table.AddRow();
            // MergeRight = 1 joins the two cells, so the adapter's name spans both Name and Value
            // as a block title.
            row.Cells[0].MergeRight = 1;
            row.Shading.Color = s_NABackground;

            var paragraph = row.Cells[0].AddParagraph();
            // The icon is passed with a null check here, so an adapter without an icon still gets
            // its title row, just with blank space in place of the icon.
            AddIconParagraph(paragraph, 0, GetModuleName(na), icon?.ToBase64String());

            // With no parameter list, only the title row is added.
            if (na.Parameters != null)
                foreach (var param in na.Parameters)
                    AddParameterRow(table, 1, param);
        }

        private void AddIOParameterRow(Table table, SolmetorIO io)
        {
            var icon = _imageService.GetIcon(io);
            Row row = table.AddRow();
            row.Cells[0].MergeRight = 1;
            row.Shading.Color = s_IOBackground;

            var paragraph = row.Cells[0].AddParagraph();
            AddIconParagraph(paragraph, 1, GetModuleName(io), icon?.ToBase64String());

            if (io.Parameters != null)
                foreach (var param in io.Parameters.Children.Cast<ICommParam>())
                    AddParameterRow(table, 2, param);
        }

        private void AddParameterRow(Table table, int level, ICommParam param)
        {
            // Only editable parameters and IOSizeParam parameters get a row. A null param fails
            // both tests, because "is" is false for null, and is skipped.
            if ((param != null && param.IsEditable) || param is IOSizeParam)
            {
                Row row = table.AddRow();

                var paragraph = row.Cells[0].AddParagraph();
                AddIconParagraph(paragraph, level, param.Name, TagIcon);

                // For COMBO parameters the project's enumeration text is shown; otherwise the raw
                // value is turned into a string. A null value becomes an empty cell in both cases.
                if (param.Representation == Common.SolmetorParam.Enumerations.Representation.COMBO)
                    row.Cells[1].AddParagraph(param.ProjectEnumValue ?? "");
                else
                    row.Cells[1].AddParagraph(param.ProjectValue?.ToString() ?? "");
            }
        }

        private void SetTableBorder(Table table)
        {
            // A thin 0.25pt grid covers every cell.
            table.Borders.Width = 0.25;
            table.Borders.Color = MigraDoc.DocumentObjectModel.Colors.Black;
            ((Row)table.Rows.First).Borders.Top.Width = 2;
            ((Row)table.Rows.LastObject).Borders.Bottom.Width = 2;
            ((Column)table.Columns.First).Borders.Left.Width = 0;
            ((Column)table.Columns.LastObject).Borders.Right.Width = 0;
        }

        private double GetDocumentWidth(Document document)
        {
            // Only the document's default page setup is read, which matches the sections here
            // because none of them changes its own page setup.
            return document.DefaultPageSetup.PageWidth.Point
                - document.DefaultPageSetup.LeftMargin.Point
                - document.DefaultPageSetup.RightMargin.Point;
        }
    }
}
