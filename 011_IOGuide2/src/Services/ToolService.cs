/*
 * Keeps two tool lists: a fixed set of bundled tools, and an editable list of external tools that
 * is loaded from and saved to JSON. The edit methods change the observable external list in place.
 * Save writes the list only when its JSON differs from the file. Load and Execute log their
 * failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;

using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;


namespace IOGuide2.Services
{
   public class ToolService : IToolService, ILoadableService
   {
      public IList<ToolItem> BaseTools { get; }

      public ObservableCollection<ToolItem> ExternalTools { get; private set; }

      IList<ToolItem> IToolService.ExternalTools => ExternalTools;

      public ToolService()
      {
         // An array, so this IList has a fixed size, and Insert or Remove on it throws. The paths
         // are relative to the working directory.
         BaseTools = new[]
         {
           new ToolItem ("Bootp Server", @".\BootpServer\BootpServer.exe"),
            new ToolItem ("Modbus Protocol Messenger", @".\Modbus Protocol Messenger\ModbusProtocolMessenger.exe"),
            new ToolItem("GT-5521 Position Table Setting Helper", @".\GT-5521\GT_5521_Position_Table_Setting_Helper.exe"),
            new ToolItem ("GT-5904 Setting Helper", @".\GT-5904\5904_ConfigurationTool.exe")
         };

         // Starts empty, so the list is usable even when no JSON file exists.
         ExternalTools = [];
      }

      public void Load()
      {
         try
         {
            Parse();
         }
         catch (Exception ex)
         {
            LogService.This.AddLog (ex, false);
         }
      }

      private void Parse()
      {
         try
         {
            if (File.Exists (PathUtility.ExternalToolsFilePath))
            {
               // Replaces the collection instance. Code holding the earlier instance does not see
               // the loaded items.
               ExternalTools = JsonUtility.DeserializeObject<ObservableCollection<ToolItem>> (File.ReadAllText (PathUtility.ExternalToolsFilePath));
            }
         }
         catch (Exception ex)
         {
            // Wraps any read or parse failure so Load logs it as a load error.
            throw new SolmetorException (ex, ToolServiceCode.LoadFailed);
         }
      }

      public void Save(string path)
      {
         try
         {
            bool Save = true;
            // The current list is turned into a JSON token so it can be compared structurally with
            // the saved file.
            var jToken = Newtonsoft.Json.Linq.JToken.FromObject (ExternalTools);

            if (File.Exists (path))
            {
               var savedToken = Newtonsoft.Json.Linq.JToken.Parse (File.ReadAllText (path));
               // Equal tokens mean nothing changed, so the file is not rewritten.
               if (Newtonsoft.Json.Linq.JToken.DeepEquals (savedToken, jToken))
               {
                  Save = false;
               }
            }
            if (Save)
            {
               // The directory is created first so a first save to a new path does not fail.
               AutoUpdater.Common.Utilities.DirectoryUtility.EnsureFileDirectoryExists (path);
               File.WriteAllText (path, jToken.ToString());
            }
         }
         catch (Exception ex)
         {
            LogService.This.AddLog (ex, false);
         }
      }

      public void Insert(int index, ToolItem toolItem)
      {
         // ObservableCollection.Insert throws when the index is outside 0 to Count, and nothing
         // here catches it.
         ExternalTools.Insert(index, toolItem);
      }

      public void Remove(ToolItem toolItem)
      {
         ExternalTools.Remove(toolItem);
      }

      public void Execute(ToolItem toolItem)
      {
         try
         {
            // A failure to start is wrapped with the tool's name and path and logged, not thrown.
            Process.Start (toolItem.FullPath);
         }
         catch (Exception ex)
         {
            var exception = new SolmetorException (ex, ToolServiceCode.ExecuteFailed, toolItem.Name, toolItem.FullPath);
            LogService.This.AddLog (exception, false);
         }
      }

      public void MoveUp(ToolItem toolItem)
      {
         if (toolItem is not null)
         {
            var index = ExternalTools.IndexOf (toolItem);
            // Index 0 is already at the top, and an item that is not in the list gives -1. In both
            // cases nothing moves.
            if (index >= 1)
            {
               ExternalTools.Move (index, index - 1);
            }
         }
      }

      public void MoveDown(ToolItem toolItem)
      {
         if (toolItem is not null)
         {
            var index = ExternalTools.IndexOf (toolItem);
            // With 5 items and the item at index 4, 5 > 5 is false, so the last item stays in
            // place.
            if (ExternalTools.Count > index + 1)
            {
               ExternalTools.Move (index, index + 1);
            }
         }
      }
   }
}
