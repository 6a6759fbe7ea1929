/*
 * Loads the product catalogue from disk and hands out copies of its entries. Load runs a fixed
 * sequence: NA and IO series from XML, the two XML import lists, every product JSON file those
 * lists name, a check that each module's specification file exists, and a sort of every series.
 * Each step logs its own failure and returns, so one missing or broken file never stops the rest
 * of Load. The four repositories are built once in the constructor and then filled by Load. The
 * GetClone methods read from them but return copies, so the stored objects are never changed by
 * callers.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Services
{
   public class ProductService : IProductService, ILoadableService
   {
      /// <summary>
      /// Used only while checking specification files, to turn a module into the path of its
      /// specification file.
      /// </summary>
      private readonly ISpecificationService _specificationService;

      /// <summary>
      /// Filled by LoadNA and finalised with Build. The clone lookups by model name read from it.
      /// </summary>
      public NARepository NARepository { get; }

      public IORepository IORepository { get; }

      /// <summary>
      /// Must be filled before the NA products load, because each product is attached to a series
      /// taken from here.
      /// </summary>
      public NASeriesRepository NASeriesRepository { get; }

      public IOSeriesRepository IOSeriesRepository { get; }

      public ProductService(ISpecificationService specificationService)
      {
         _specificationService = specificationService;
         NARepository = new NARepository();
         IORepository = new IORepository();
         NASeriesRepository = new NASeriesRepository();
         IOSeriesRepository = new IOSeriesRepository();
      }

      /// <summary>
      /// The order matters. IO series parsing receives the NA series repository, so NA series come
      /// first. Products need their series to exist before they can be attached. The specification
      /// check reads modules only after Build. Sorting runs last, once all children are in their
      /// series.
      /// </summary>
      public void Load()
      {
         LoadNASeries();
         LoadIOSeries();

         var naList = LoadNAList();
         var ioList = LoadIOList();

         LoadNA(naList);
         LoadIO(ioList);

         CheckSpecificationFiles();

         Sort(NASeriesRepository);
         Sort(IOSeriesRepository);
      }

      public SolmetorNA NAGetClone(NARepositoryValue repositoryValue, Revision firmwareVersion)
      {
         // A missing repository entry or version gives null rather than an exception, matching the
         // not-found result below.
         if (repositoryValue is null || firmwareVersion is null)
            return null;

         // When the version is absent, TryGetValue leaves solmetor null, so the null-conditional
         // Clone returns null.
         repositoryValue.FirmwareVersions.TryGetValue (firmwareVersion, out var solmetor);

         //The system displays the clone rebuilt from the solmetorNA rather than solmetorNA itself.
         //The reason for this is that we need to keep the original data unchanged no matter freezing state changed or not.
         return solmetor?.Clone ();
      }

      public SolmetorIO IOGetClone(IORepositoryValue repositoryValue, Revision version)
      {
         if (repositoryValue is null || version is null)
            return null;

         repositoryValue.FirmwareVersions.TryGetValue (version, out var solmetorIO);

         //The system displays the clone rebuilt from the solmetorIO rather than solmetorIO itself.
         //The reason for this is that we need to keep the original data unchanged no matter freezing state changed or not.
         return solmetorIO?.Clone ();
      }

      public SolmetorNA NAGetClone(string modelName, Revision version)
      {
         // An unknown model name returns null without trying any version.
         var repositoryValue = NARepository.GetByModelName (modelName);

         if (!(repositoryValue is null))
            return NAGetClone (repositoryValue, version);

         return null;
      }

      public SolmetorIO IOGetClone(string modelName, Revision version)
      {
         var repositoryValue = IORepository.GetByModelName (modelName);

         if (!(repositoryValue is null))
            return IOGetClone (repositoryValue, version);

         return null;
      }

      private void LoadNASeries()
      {
         try
         {
            // Any parse failure is logged and swallowed so Load continues. Products whose series
            // was not parsed then fail one by one in LoadNA.
            NASeriesRepository.ParseXml (PathUtility.NASeriesFilePath);
         }
         catch (Exception ex)
         {
            LogService.This.AddLogWithException (ProductServiceCode.NASeriesLoadFailed, ex);
         }
      }

      private void LoadIOSeries()
      {
         try
         {
            // Receives the NA series repository, which is why LoadNASeries must run first.
            IOSeriesRepository.ParseXml (PathUtility.IOSeriesFilePath, NASeriesRepository);
         }
         catch (Exception ex)
         {
            LogService.This.AddLogWithException (ProductServiceCode.IOSeriesLoadFailed, ex);
         }
      }

      private ImportList LoadNAList()
      {
         try
         {
            // On failure this returns null, which LoadNA treats as an empty list.
            return LoadImportList (PathUtility.NAListFilePath);
         }
         catch (Exception ex)
         {
            LogService.This.AddLogWithException (ProductServiceCode.NAListLoadFailed, ex);
            return null;
         }
      }

      private ImportList LoadIOList()
      {
         try
         {
            return LoadImportList (PathUtility.IOListFilePath);
         }
         catch (Exception ex)
         {
            LogService.This.AddLogWithException (ProductServiceCode.IOListLoadFailed, ex);
            return null;
         }
      }

      private void LoadNA(ImportList importList)
      {
         try
         {
            // Set the default count of error files to 0
            var errorCount = 0;
            var validCount = 0;

            // With a null list the loop is skipped, but Build and the count log still run, logging
            // 0 valid and 0 errors.
            if (importList is not null) 
            {
               foreach (var import in importList.Imports)
               {
                  // Import file names are relative to the NA product directory.
                  var path = Path.Combine (PathUtility.NAProductDirectory, import.FileName);
                  try
                  {
                     var solmetor = JsonUtility.DeserializeObject<SolmetorNA> (File.ReadAllText (path));
                     // The URL and specification info come from the import entry, not from the
                     // product JSON, and overwrite whatever was deserialised.
                     solmetor.OnlineDocURL = import.URL;
                     solmetor.SpecFileInfo = new SpecFileInfo (import.SpecFileName, import.StartPage);

                     // An unknown series throws into the per-file catch below, so the product is
                     // counted as an error and is not added anywhere.
                     var series = NASeriesRepository.GetSeries (solmetor.Series)
                        ?? throw new SolmetorException (ProductServiceCode.NASeriesNotFound, solmetor.Series);

                     // The product is added to the repository before the series. If Add throws,
                     // the series is left unchanged.
                     NARepository.Add (solmetor, series);
                     series.Children.Add (solmetor);

                     validCount++;
                  }
                  catch (Exception ex)
                  {
                     // A bad file is logged with its path and counted, and the loop moves on. With
                     // 10 entries and 2 unreadable files, the log reports 8 valid and 2 errors.
                     LogService.This.AddLogWithException (ProductServiceCode.NAImportFailed, ex, path);
                     errorCount++;
                  }
               }
            }

            // Runs once, after every product has been added, whether or not any import succeeded.
            NARepository.Build ();

            LogService.This.AddLog (ProductServiceCode.NALoaded, validCount, errorCount);
         }
         catch (Exception ex) //General error
         {
            LogService.This.AddLogWithException (ProductServiceCode.NALoadFailed, ex);
         }
      }

      private void LoadIO(ImportList importList)
      {
         try
         {
            // Set the default count of error files to 0
            var errorCount = 0;
            var validCount = 0;

            if (importList is not null) 
            {
               // Follows the same steps as LoadNA, using the IO directory, IO series and IO error
               // codes.
               foreach (var import in importList?.Imports)
               {
                  var path = Path.Combine (PathUtility.IOProductDirectory, import.FileName);
                  try
                  {
                     var solmetor = JsonUtility.DeserializeObject<SolmetorIO> (File.ReadAllText (path));
                     solmetor.OnlineDocURL = import.URL;
                     solmetor.SpecFileInfo = new SpecFileInfo (import.SpecFileName, import.StartPage);

                     var series = IOSeriesRepository.GetSeries (solmetor.Series)
                        ?? throw new SolmetorException (ProductServiceCode.IOSeriesNotFound, solmetor.Series);

                     IORepository.Add (solmetor, series);
                     series.Children.Add (solmetor);

                     validCount++;
                  }
                  catch (Exception ex)
                  {
                     LogService.This.AddLogWithException (ProductServiceCode.IOImportFailed, ex, path);
                     errorCount++;
                  }
               }
            }

            IORepository.Build ();

            LogService.This.AddLog (ProductServiceCode.IOLoaded, validCount, errorCount);
         }
         catch (Exception ex) //General error
         {
            LogService.This.AddLogWithException (ProductServiceCode.IOLoadFailed, ex);
         }
      }

      private void CheckSpecificationFiles()
      {
         // Runs after both Build calls, so the module lists are complete.
         CheckSpecificationFiles (NARepository.GetAllModules());
         CheckSpecificationFiles (IORepository.GetAllModules());
      }

      private ImportList LoadImportList(string filePath)
      {
         var xmlSerializer = new XmlSerializer (typeof (ImportList));

         // FileMode.Open throws when the file is missing, and the calling loader logs that error.
         using var fileStream = new FileStream (filePath, FileMode.Open, FileAccess.Read);
         return (ImportList)xmlSerializer.Deserialize (fileStream);
      }

      private void CheckSpecificationFiles<TModule>(System.Collections.Generic.IEnumerable<TModule> modules) where TModule : ISolmetorModule
      {
         foreach (var module in modules)
         {
            var fileName = module?.SpecFileInfo?.FileName;

            // A module with no specification file name is logged as undefined, and its path is not
            // checked.
            if (string.IsNullOrWhiteSpace (fileName))
            {
               LogService.This.AddLog (ProductServiceCode.SpecificationNotDefined, ModuleUtility.ToFormattedString (module.ModelName, module.FirmwareVersion));
               continue;
            }

            var filePath = _specificationService.GetPath (module);

            // A missing file is only logged. The module stays loaded.
            if (!File.Exists (filePath))
               LogService.This.AddLog (ProductServiceCode.SpecificationNotExist, ModuleUtility.ToFormattedString (module.ModelName, module.FirmwareVersion), fileName);
         }
      }

      private void Sort(ISeriesRepository repository)
      {
         // Sorts the children inside each series. The order of categories and series is left as it
         // is.
         foreach (var category in repository.Categories)
         {
            foreach (var series in category.SeriesList)
            {
               series.Sort();
            }
         }
      }
   }
}
