/*
 * Loads the spec-file index from an XML file that is checked against an embedded schema, and keeps
 * one SpecFileInfo per pair of model name and firmware version. Lookups then scan the set for an
 * exact match on both values.
 */
using IOGuide2.Core.Properties;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [재사용 클래스] FileInfo와 ModelName, FirmwareVersion으로 이루어진 SpecFileInfo의 컬렉션
    /// </summary>
    public class SpecFileInfoList : HashSet<SpecFileInfo>
    {
        #region <<< Fields >>>

        private class SpecFileInfoComparer : EqualityComparer<SpecFileInfo>
        {
            public override bool Equals(SpecFileInfo x, SpecFileInfo y)
            {
                // Equality ignores FileName and StartPage, so Add rejects a later entry with the
                // same model and version, and the first one read is kept.
                return x.ModelName == y.ModelName && x.FirmwareVersion == y.FirmwareVersion;
            }

            public override int GetHashCode(SpecFileInfo obj)
            {
                return 0;
            }
        }

        #endregion

        #region <<< Constructors >>>

        /// <summary>
        /// SpecFileInfoList 클래스의 새 인스턴스를 호출합니다.
        /// </summary>
        public SpecFileInfoList() : base(new SpecFileInfoComparer())
        {
        }

        #endregion

        #region <<< Public Mehods >>>

        /// <summary>
        /// xml 파일로부터 데이터를 읽습니다.
        /// </summary>
        /// <param name="path">xml 파일의 경로</param>
        public void Load(string path)
        {
            // Reloading replaces the content; if loading or validation throws, the set stays
            // empty.
            Clear();

            var xmlDocument = new XmlDocument();
            // With no resolver, external references in the document are not fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.Schemas.Add(XmlSchema.Read(XmlReader.Create(new StringReader(Resources.SpecFileInfoSchema)), null));
            xmlDocument.Load(path);
            // With a null handler, a schema violation throws and stops the whole load.
            xmlDocument.Validate(null);

            foreach (XmlNode specFileInfoNode in xmlDocument.GetElementsByTagName(nameof(SpecFileInfo)))
            {
                // A node with a missing attribute, or with a version or page that cannot be
                // parsed, is skipped without a message; the other nodes still load.
                try
                {
                    string modelName = specFileInfoNode.Attributes[nameof(SpecFileInfo.ModelName)].Value;
                    Revision firmwareVersion = Revision.Parse(specFileInfoNode.Attributes[nameof(SpecFileInfo.FirmwareVersion)].Value);
                    string fileName = specFileInfoNode.Attributes[nameof(SpecFileInfo.FileName)].Value;
                    uint startPage = uint.Parse(specFileInfoNode.Attributes[nameof(SpecFileInfo.StartPage)].Value);

                    Add(new SpecFileInfo(modelName, firmwareVersion, fileName, startPage));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 모델명과 펌웨어 버전으로 SpecFileInfo 획득
        /// </summary>
        /// <param name="modelName">모델명</param>
        /// <param name="firmwareVersion">펌웨어 버전</param>
        /// <returns>SpecFileInfo 반환. 없으면 null 반환</returns>
        public SpecFileInfo GetSpecFileInfo(string modelName, Revision firmwareVersion) => this.FirstOrDefault(x => x.ModelName == modelName && x.FirmwareVersion == firmwareVersion);

        #endregion
    }
}
