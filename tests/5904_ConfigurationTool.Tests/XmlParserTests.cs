/*
 * Checks how XmlParser turns a module description XML from the module folder into the MainWindow
 * view model. Rows become entries of IODatas, and the EnumList becomes nested lookups in
 * EnumDictionary. Each test gets a new window and parser, with the shipped GT-5904 file already in
 * the folder. MessageBox.LastText is cleared, so a message assertion sees only text shown during
 * that test. XML_PARSE takes a two-element array that begins with the module number, and returns
 * whether a matching file was parsed.
 */
using System.Linq;
using System.Windows;
using SelriLio;
using SelriLio.Tests;
using Xunit;

namespace _5904_ConfigurationTool.Tests
{
    public class XmlParserTests
    {
        private readonly MainWindow window = new MainWindow();
        private readonly XmlParser parser;

        public XmlParserTests()
        {
            // The shipped description is put in the module folder before the parser exists, so
            // every test can parse it.
            ModuleFolder.PutShipped("GT-5904.xml");
            parser = new XmlParser(window);
            // Clearing the last message makes the unknown-module check depend only on what its own
            // parse shows.
            MessageBox.LastText = null;
        }

        [Fact]
        public void ShippedModuleFillsRowsAddListsAndEnumSets()
        {
            Assert.True(parser.XML_PARSE(new[] { "5904", "GT-5904 IO-Link master" }));

            var vm = window.ViewModel;
            Assert.Equal("5904", vm.Name);
            Assert.Equal(2, vm.SettingLength);
            // The shipped module gives four rows in file order: an enum row, two plain data rows
            // and a trailing ADD record.
            Assert.Equal("Enum Data Data ADD", string.Join(" ", vm.IODatas.Select(d => d.DataType)));

            var mode = vm.IODatas[0];
            Assert.Equal("PortMode", mode.EnumName);
            Assert.Equal(SelriLio.ValueType.Bit, mode.ValueType);
            // EnumDictionary is indexed by enum name, then set value, then item content; here set
            // 0, item 1 reads "IO-Link".
            Assert.Equal("IO-Link", vm.EnumDictionary[mode.EnumName][0][1]);

            var pdOut = vm.IODatas[1];
            // Offset 2 and length 2, within a total size and maximum of 4 bytes.
            Assert.Equal(new[] { 2, 2, 4, 4 }, new[] { pdOut.TotalOffset, pdOut.Length, pdOut.TotalSize, pdOut.MaxLength });

            var name = vm.IODatas[2];
            Assert.True(name.IsVariableSize);
            Assert.True(name.IsReadEnabled && !name.IsWriteEnabled);

            var record = vm.IODatas[3];
            // The ADD record is split into four fields. Index starts at byte 2 with 2 bytes,
            // reaching 4. SubIndex is at 4 and Length at 5, one byte each. Data starts at 6 with
            // length -1 and maximum 0.
            Assert.Equal(new[] { "Index", "SubIndex", "Length", "Data" }, record.NameList);
            Assert.Equal(new[] { 2, 4, 5, 6 }, record.ByteOffsetList);
            Assert.Equal(new[] { 2, 1, 1, -1 }, record.LengthList);
            Assert.Equal(new[] { 4, 2, 2, 0 }, record.MaxLengthList);
            Assert.Equal(4, record.InputValueList.Length);
        }

        [Fact]
        public void CommentsInsideEnumListAreSkipped()
        {
            // Comment nodes sit directly inside EnumList, Enum and Set, so each level of the enum
            // reader has to step over a non-element node.
            ModuleFolder.Put("GT-5905.xml",
                "<Configuration><IOData><Row Name=\"Mode\" Attribute=\"0\" ValueType=\"Bit\" Length=\"1\" Enum=\"Mode\" /></IOData>" +
                "<EnumList><!-- e --><Enum Name=\"Mode\"><!-- s --><Set Value=\"1\"><!-- i --><Item Content=\"0\" Value=\"Off\" /></Set></Enum></EnumList>" +
                "</Configuration>");

            Assert.True(parser.XML_PARSE(new[] { "5905", "GT-5905" }));
            // Set Value="1" with Item Content="0" lands at [1][0].
            Assert.Equal("Off", window.ViewModel.EnumDictionary["Mode"][1][0]);
        }

        [Fact]
        public void UnknownModuleReturnsFalse()
        {
            // A file without '-' in its name is passed over.
            ModuleFolder.Put("Notes.xml", "<Notes />");
            // No file in the folder matches 9999, so the parse fails and reports the fixed message
            // checked next.
            Assert.False(parser.XML_PARSE(new[] { "9999", "GT-9999" }));
            Assert.Equal("Not exist matched module", MessageBox.LastText);
        }
    }
}
