using System.Linq;
using System.Windows;
using SelriLio;
using SelriLio.Tests;
using Xunit;

namespace Register_Configuration.Tests
{
    public class XmlParserTests
    {
        private readonly MainWindow_ViewModel vm;

        public XmlParserTests()
        {
            ModuleFolder.PutShipped("GT-1234.xml");
            var window = new MainWindow();
            vm = window.ViewModel = new MainWindow_ViewModel(window);
            vm.InitializeViewModel();
            // Cleared after initialization so that any text asserted later comes from the parse
            // under test.
            MessageBox.LastText = null;
        }

        [Fact]
        public void ShippedModuleFillsLayoutAndRows()
        {
            Assert.True(vm.XML.XML_PARSE(new[] { "1234", "GT-1234" }));

            Assert.Equal("GT-1234", vm.Name);
            Assert.Equal(8, vm.Size);
            // Byte offset, bit offset, length and count of the attribute layout, compared as one
            // array.
            Assert.Equal(new[] { 0, 0, 4, 2 }, new[] { vm.AttributeInfo.ByteOffset, vm.AttributeInfo.BitOffset, vm.AttributeInfo.Length, vm.AttributeInfo.Count });
            Assert.Equal(new[] { "Channel", "Mode", "Filter Time", "Offset" }, vm.IODatas.Select(d => d.Name));

            var channel = vm.IODatas[0];
            // The first row's attribute is -1, unlike the Offset row's 1.
            Assert.Equal(-1, channel.Attribute);
            Assert.Equal(DataType.Enum, channel.DataType);
            Assert.Equal(SelriLio.ValueType.Bit, channel.ValueType);
            Assert.Equal("Channel 3", channel.EntryList[3]);

            var offset = vm.IODatas[3];
            Assert.Equal(new[] { 1, 2, 2 }, new[] { offset.Attribute, offset.ByteOffset, offset.Length });
            Assert.Equal(DataType.Data, offset.DataType);
            Assert.Equal(Representation.HEX, offset.Representation);
            Assert.Equal(Representation.PURE, vm.IODatas[2].Representation);
        }

        [Fact]
        public void RowWithoutLengthFailsTheParse()
        {
            ModuleFolder.Put("GT-BEEF.xml",
                "<Module Name=\"GT-BEEF\" Description=\"d\"><IOData Count=\"1\">" +
                "<Row Name=\"A\" Attribute=\"0\" InitValue=\"0\" ByteOffset=\"2\" BitOffset=\"0\" DataType=\"Data\" ValueType=\"Byte\" />" +
                "</IOData></Module>");

            // The Row has no Length attribute, so the parse fails even though the module is found.
            Assert.False(vm.XML.XML_PARSE(new[] { "BEEF", "GT-BEEF" }));
            // Name is already taken from the module when the row fails, while IODatas stays empty.
            Assert.Equal("GT-BEEF", vm.Name);
            Assert.NotNull(MessageBox.LastText);
            Assert.Empty(vm.IODatas);
        }

        [Fact]
        public void UnknownModuleIsReported()
        {
            // A file without '-' in its name is passed over.
            ModuleFolder.Put("Notes.xml", "<Notes />");
            // No file matches GT-9999, so the parse fails with the not-found message.
            Assert.False(vm.XML.XML_PARSE(new[] { "9999", "GT-9999" }));
            Assert.Equal("Not exist matched module", MessageBox.LastText);
        }
    }
}
