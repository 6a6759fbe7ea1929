/*
 * Holds the scan interfaces of one scan and flattens what they found. GetAllScanItems walks
 * interfaces, then scanners, then adapters, listing each adapter followed by its I/O items. The NA
 * methods keep only the adapters that are selected.
 */
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Models
{
    public class ScanResult : List<IScanInterface>
    {
        public int GetScannedNACount()
        {
            return GetScannedNAItems().Count;
        }

        public List<NAScanItem> GetScannedNAItems()
        {
            return GetAllScanItems().OfType<NAScanItem>().Where(x => x.IsSelected).ToList();
        }

        public List<IScanItem> GetAllScanItems()
        {
            var items = new List<IScanItem>();
            foreach (var scanInterface in this)
            {
                foreach (var scanner in scanInterface.Scanners)
                {
                    // The typed foreach casts each entry. Any entry of ScannedNAList that is not
                    // an NAScanItem throws InvalidCastException.
                    foreach (NAScanItem naItem in scanner.ScannedNAList)
                    {
                        items.Add(naItem);
                        foreach (var ioItem in naItem.IOList)
                        {
                            items.Add(ioItem);
                        }
                    }
                }
            }

            return items;
        }
    }
}
