using System;
using System.IO;
using System.Linq;
using System.Windows;
using SelriLio;
using Xunit;

namespace Register_Configuration.Tests
{
    public class XmlParserTests
    {
        // FindFile lists the folder BaseDirectory + "\resource\XML\MODULE", on Linux one folder of that
        // name, while XmlDocument.Load on Mono reads '\' as '/': a module file is put in both.
        private static readonly string ModuleDir = AppDomain.CurrentDomain.BaseDirectory + "\\resource\\XML\\MODULE";
        private static readonly string LoadDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "XML", "MODULE");
        private readonly MainWindow_ViewModel vm;

        public XmlParserTests()
        {
            PutModuleFile("GT-1234.xml", File.ReadAllText(Path.Combine(LoadDir, "GT-1234.xml")));
            var window = new MainWindow();
            vm = window.ViewModel = new MainWindow_ViewModel(window);
            vm.InitializeViewModel();
            MessageBox.LastText = null;
        }

        private static void PutModuleFile(string name, string xml)
        {
            Directory.CreateDirectory(ModuleDir);
            File.WriteAllText(Path.Combine(ModuleDir, name), xml);
            File.WriteAllText(Path.Combine(LoadDir, name), xml);
        }

        [Fact]
        public void ShippedModuleFillsLayoutAndRows()
        {
            Assert.True(vm.XML.XML_PARSE(new[] { "1234", "GT-1234" }));

            Assert.Equal("GT-1234", vm.Name);
            Assert.Equal(8, vm.Size);
            Assert.Equal(new[] { 0, 0, 4, 2 }, new[] { vm.AttributeInfo.ByteOffset, vm.AttributeInfo.BitOffset, vm.AttributeInfo.Length, vm.AttributeInfo.Count });
            Assert.Equal(new[] { "Channel", "Mode", "Filter Time", "Offset" }, vm.IODatas.Select(d => d.Name));

            var channel = vm.IODatas[0];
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
            PutModuleFile("GT-BEEF.xml",
                "<Module Name=\"GT-BEEF\" Description=\"d\"><IOData Count=\"1\">" +
                "<Row Name=\"A\" Attribute=\"0\" InitValue=\"0\" ByteOffset=\"2\" BitOffset=\"0\" DataType=\"Data\" ValueType=\"Byte\" />" +
                "</IOData></Module>");

            Assert.False(vm.XML.XML_PARSE(new[] { "BEEF", "GT-BEEF" }));
            Assert.Equal("GT-BEEF", vm.Name);
            Assert.NotNull(MessageBox.LastText);
            Assert.Empty(vm.IODatas);
        }

        [Fact]
        public void UnknownModuleIsReported()
        {
            Assert.False(vm.XML.XML_PARSE(new[] { "9999", "GT-9999" }));
            Assert.Equal("Not exist matched module", MessageBox.LastText);
        }
    }
}
