/*
 * Summarises, exports and imports two JSON configurations kept under LIVEPath: workflow areas that
 * reference lists by position, and named table templates. The two Decompose methods read a config
 * and reply with only its names (each area with its list titles, or the table names) so a caller
 * can choose entries; DecomposeExportConfigLogic also caches the live config in ListConfig or
 * TableConfig. ExportConfigLogic writes the chosen entries from that cache to files in the export
 * folder of the current directory, so it has to follow a DecomposeExportConfigLogic call of the
 * same type. ImportConfigLogic reloads the live config itself, merges the chosen entries from the
 * import folder's file into it and returns the merged result.
 */
using GalveRixLib.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel.Web;

namespace GalveRixLib
{
    /// <summary>
    /// All members are static, so every caller shares the cached configs declared at the end of the
    /// class.
    /// </summary>
    public class ConfigActions
    {
        /// <summary>
        /// Reads the live config for type "lists" or "tables" and caches it in ListConfig or
        /// TableConfig for a later ExportConfigLogic call. It returns an ApiResp.Post string
        /// holding only names. A missing file, or any other type, gives an error response instead.
        /// </summary>
        public static string DecomposeExportConfigLogic(string type)
        {
            var responseResult = "";
            switch (type)
            {
                case "lists":
                    if (File.Exists(Path.Combine(LIVEPath, "WorkFlowLists.json")))
                    {
                        // Each area refers to its lists through indexOfList, a string holding a
                        // zero-based position in ListConfig.lists. A non-numeric or out-of-range
                        // value throws in the loop below, and this method has no catch for it.
                        ListConfig = JsonConvert.DeserializeObject<wfListConfigModel>(File.ReadAllText(LIVEPath + "\\WorkFlowLists.json"));
                        var areasWithAssignedLists = new List<ConfigNameModel>();
                        foreach (var item in ListConfig.areas)
                        {
                            var listNames = new List<string>();

                            foreach (var list in item.wfLists.lists)
                            {
                                // Example: with lists titled A, B and C, an area with indexOfList
                                // values "0" and "2" yields listNames [A, C].
                                listNames.Add(ListConfig.lists[int.Parse(list.indexOfList)].title);
                            }
                            areasWithAssignedLists.Add(new ConfigNameModel()
                            {
                                AreaName = item.title,
                                listNames = listNames
                            });
                        }
                        responseResult = ApiResp.Post(areasWithAssignedLists, null, ApiResult.Success);
                    }
                    else
                    {
                        responseResult = ApiResp.Post("Export not possible: There are no existing Areas/Lists to export", null, ApiResult.Error);
                    }
                    break;
                case "tables":
                    if (File.Exists(Path.Combine(LIVEPath, "WorkFlowTables.json")))
                    {
                        // The table file is a JSON object keyed by table name. It is turned into
                        // entryName/items pairs so that ExportConfigLogic can search TableConfig
                        // by entryName.
                        var OldTable = JsonConvert.DeserializeObject<Dictionary<string, ItemModel>>(File.ReadAllText(LIVEPath + "\\WorkFlowTables.json"));
                        var convertedTable = new List<wfTableConfigModel>();
                        var tableEntries = new List<string>();

                        foreach (var item in OldTable)
                        {
                            convertedTable.Add(new wfTableConfigModel() { entryName = item.Key, items = item.Value });
                            tableEntries.Add(item.Key);
                        }
                        // Replaces the cached tables, so a later export sees exactly the tables of
                        // this file.
                        TableConfig = convertedTable;
                        responseResult = ApiResp.Post(tableEntries, null, ApiResult.Success);
                    }
                    else
                    {
                        responseResult = ApiResp.Post("Export not possible: There are no existing Tables to export", null, ApiResult.Error);
                    }
                    break;
                default:
                    Console.WriteLine("not supported");
                    responseResult = ApiResp.Post("Export not supported for: " + type, null, ApiResult.Error);
                    break;
            }
            return responseResult;
        }
        /// <summary>
        /// Gives the same name summaries as DecomposeExportConfigLogic, but takes them from the
        /// request body instead of LIVEPath. The parsed config is kept in ImportListConfig or
        /// ImportTableConfig, and ListConfig and TableConfig are left as they are.
        /// </summary>
        public static string DecomposeImportConfigLogic(Stream post, string type)
        {
            // ApiCall.Get reads the request stream. Its Content is taken through ToString and
            // deserialised as JSON in each case below.
            var call = ApiCall.Get(post);
            var responseResult = "";
            List<wfTableConfigModel> newConfig1 = new List<wfTableConfigModel>();
            List<string> newConfig2 = new List<string>();
            switch (type)
            {
                case "lists":
                    // Malformed JSON or a bad indexOfList throws out of this method, because there
                    // is no try block here.
                    ImportListConfig = JsonConvert.DeserializeObject<wfListConfigModel>(call.Content.ToString());
                    //get all area names and their lists*
                    var areasWithAssignedLists = new List<ConfigNameModel>();
                    foreach (var item in ImportListConfig.areas)
                    {
                        var listNames = new List<string>();

                        foreach (var list in item.wfLists.lists)
                        {
                            listNames.Add(ImportListConfig.lists[int.Parse(list.indexOfList)].title);
                        }
                        areasWithAssignedLists.Add(new ConfigNameModel()
                        {
                            AreaName = item.title,
                            listNames = listNames
                        });
                    }
                    responseResult = ApiResp.Post(areasWithAssignedLists, null, ApiResult.Success);
                    break;
                case "tables":
                    // Expects the body to be an object keyed by table name, the same shape as the
                    // live WorkFlowTables.json.
                    var OldTable = JsonConvert.DeserializeObject<Dictionary<string, ItemModel>>(call.Content.ToString());
                    foreach (var item in OldTable)
                    {
                        newConfig1.Add(new wfTableConfigModel() { entryName = item.Key, items = item.Value });
                        newConfig2.Add(item.Key);
                    }
                    ImportTableConfig = newConfig1;
                    // The reply carries only the table names; the tables themselves stay in
                    // ImportTableConfig.
                    responseResult = ApiResp.Post(newConfig2, null, ApiResult.Success);
                    break;
                default:
                    Console.WriteLine("not supported");
                    responseResult = ApiResp.Post("Import not supported for: " + type, null, ApiResult.Error);
                    break;
            }
            return responseResult;
        }
        /// <summary>
        /// Writes the chosen entries to export\EXPORT_WorkflowLists.json or
        /// export\EXPORT_WorkflowTables.json under the current directory and replies "export done".
        /// Names are looked up in ListConfig and TableConfig. Those must have been filled by
        /// DecomposeExportConfigLogic with the same type; after an ImportConfigLogic call they hold
        /// its merged result instead.
        /// </summary>
        public static string ExportConfigLogic(Stream post, string type)
        {
            var responseResult = "";
            var call = ApiCall.Get(post);

            //Get infor about the areas that the user wants to export
            //and the lists from those areas (array of areas with their lists)
            switch (type)
            {
                case "lists":
                    var configInfoFromUser = new List<ConfigNameModel>();
                    //Read the area and list names from post request
                    try
                    {
                        // The body is an array of areas, each with the list titles chosen for it.
                        // A parse failure, or a failure to create the export folder, ends the case
                        // with an error response.
                        configInfoFromUser = JsonConvert.DeserializeObject<List<ConfigNameModel>>(call.Content.ToString());
                        Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\export");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        responseResult = ApiResp.Post("Error while trying to read the Export File (WorkflowLists)", null, ApiResult.Error);
                        break;
                    }
                    // A fresh config that receives only the chosen areas and lists, renumbered.
                    var OldConfig = new wfListConfigModel();
                    //get area Info from read Config file (LIVE/DEBUG)
                    //restructure it so it creates a new config with the area and list infos from the user
                    //but with all the needed attributes for the wfLists to function correctly in the GalveRix App
                    var newNeededAreas = new List<DetailedAreaModel>();
                    var newNeededLists = new List<DetailedListModel>();
                    // Running position across all areas. Each chosen list is appended to
                    // newNeededLists, and its new indexOfList is the position it takes there.
                    // Indexes in the written file therefore start at 0 and never point at lists
                    // that were left out.
                    int ListCounter = 0;
                    foreach (var area in configInfoFromUser)
                    {
                        var newListLists = new List<ListIndex>();
                        var newWFlist = new wfLists();
                        // An area name missing from ListConfig gives -1. Reading
                        // ListConfig.areas[-1] below then throws ArgumentOutOfRangeException, and
                        // no catch here handles it.
                        var OldAreaIndex = ListConfig.areas.FindIndex(entry => entry.title == area.AreaName);

                        foreach (var list in area.listNames)
                        {
                            var OldListIndex = ListConfig.lists.FindIndex(entry => entry.title == list);
                            // A list title missing from ListConfig gives -1 and throws the same
                            // way. The object added is the instance held in ListConfig.lists, not
                            // a copy.
                            newNeededLists.Add(ListConfig.lists[OldListIndex]);

                            // Finds the first entry with this title. That is the one just added,
                            // unless the same list was already chosen, for example for another
                            // area; in that case it is the same shared instance anyway.
                            int newIndex = newNeededLists.FindIndex(entry => entry.title == list);

                            // Clears user and group visibility so the exported file carries no
                            // user assignments. Because the object is shared with
                            // ListConfig.lists, the cached entry loses them too.
                            newNeededLists[newIndex].userVisibility = new userVisibility() { groupAndUser = new List<groupAndUser>() };

                            // Example: area A with lists x and y and area B with list z give
                            // indexOfList "0" and "1" for A and "2" for B, matching their
                            // positions in newNeededLists.
                            newListLists.Add(new ListIndex() { indexOfList = ListCounter.ToString(), visibility = "true" });
                            // Reassigned on every pass. An area with no chosen lists keeps the
                            // default lists value of a new wfLists.
                            newWFlist.lists = newListLists;
                            ListCounter++;
                        }
                        // Only the title and the two folder paths are copied from the live area;
                        // its wfLists is replaced by the renumbered one.
                        newNeededAreas.Add(new DetailedAreaModel()
                        {
                            title = ListConfig.areas[OldAreaIndex].title,
                            wfLists = newWFlist,
                            doneFolder = ListConfig.areas[OldAreaIndex].doneFolder,
                            newFolder = ListConfig.areas[OldAreaIndex].newFolder
                        });

                    }
                    //restructure Json-Keys again so it has the correct syntax for import to Sharepoint.
                    OldConfig.version = "3.4";
                    OldConfig.lists = newNeededLists;
                    OldConfig.areas = newNeededAreas;
                    //restructure Json so it has the correct pattern again for import to Sharepoint.
                    string cleanedUpConfigData = JToken.Parse(JsonConvert.SerializeObject(OldConfig).Replace("\"ExportCSV\":null", "\"__CONFIG_EXPORT_CSV__\":\"\"").Replace("null,", "[],")).ToString(Formatting.Indented);
                    File.WriteAllText(Directory.GetCurrentDirectory() + "\\export\\EXPORT_WorkflowLists.json", cleanedUpConfigData);
                    // The reply only confirms the write; the file content is not returned.
                    responseResult = ApiResp.Post("export done", null, ApiResult.Success);
                    break;
                case "tables":
                    var TablesString = new List<string>();
                    //new ex: tables["temp_2","temp_3"]
                    try
                    {
                        // A parse failure, or a failure to create the export folder, ends the case
                        // with an error response.
                        TablesString = JsonConvert.DeserializeObject<List<string>>(call.Content.ToString());
                        Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\export");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        responseResult = ApiResp.Post("Error while trying to read the Export File (WorkflowTables)", null, ApiResult.Error);
                        break;
                    }
                    var NewTable = new List<wfTableConfigModel>();

                    foreach (var table in TablesString)
                    {
                        // Names not found in TableConfig are left out without any error.
                        var TableIndex = TableConfig.FindIndex(entry => entry.entryName == table);
                        //exists in actual config
                        if (TableIndex != -1)
                        {
                            NewTable.Add(TableConfig[TableIndex]);
                        }
                    }

                    // Turns the list form back into one object keyed by table name. For tables a
                    // and b, [{"entryName":"a","items":{...}},{"entryName":"b","items":{...}}]
                    // becomes [{"a":{...}},{"b":{...}}] after the two replaces.
                    string cleanedUpTableData = JsonConvert.SerializeObject(NewTable).Replace("\"entryName\":", "").Replace(",\"items\"", "");
                    // Dropping the outer brackets leaves {"a":{...}},{"b":{...}}. Replacing
                    // "}]}},{" with "}]}," then merges this into {"a":{...},"b":{...}}. The join
                    // only matches where a table's items JSON ends with an array of objects,
                    // "}]}". With no tables found, the string is empty when JToken.Parse reads it.
                    cleanedUpTableData = JToken.Parse(cleanedUpTableData.Remove(cleanedUpTableData.Length - 1, 1).Remove(0, 1).Replace("}]}},{", "}]},")).ToString(Formatting.Indented);
                    File.WriteAllText(Directory.GetCurrentDirectory() + "\\export\\EXPORT_WorkflowTables.json", cleanedUpTableData);
                    responseResult = ApiResp.Post("export done", null, ApiResult.Success);
                    break;
                default:
                    Console.WriteLine("not supported");
                    responseResult = ApiResp.Post("Export not supported for: " + type, null, ApiResult.Error);
                    break;
            }
            return responseResult;
        }
        /// <summary>
        /// Merges the caller's chosen entries from the import file into the live config and returns
        /// the merged result. The result is held in ListConfig or TableConfig; this method does not
        /// write it to LIVEPath. replace overwrites same-named live entries in place instead of
        /// adding renamed copies. mergeAreas adds new lists to an existing area instead of adding a
        /// renamed area. newWFLKeep keeps each imported list's allowNewWorkflow, and pathKeep keeps
        /// area folder paths.
        /// </summary>
        public static string ImportConfigLogic(Stream post, string type, bool mergeAreas, bool replace, bool newWFLKeep, bool pathKeep)
        {
            var call = ApiCall.Get(post);
            var responseResult = "";
            // Both caches are reset first. An earlier DecomposeExportConfigLogic result is gone
            // after any import call, even one that fails or has an unsupported type.
            TableConfig = new List<wfTableConfigModel>();
            ListConfig = new wfListConfigModel();
            switch (type)
            {
                case "lists":
                    var configInfoFromUser = new List<ConfigNameModel>();
                    var NewConfig = new wfListConfigModel();
                    try
                    {
                        configInfoFromUser = JsonConvert.DeserializeObject<List<ConfigNameModel>>(call.Content.ToString());
                        // The import file is read from the import folder of the current directory.
                        // A missing live WorkFlowLists.json starts the merge from an empty config.
                        // Any read or parse error ends the case with an error response.
                        NewConfig = JsonConvert.DeserializeObject<wfListConfigModel>(File.ReadAllText("import\\IMPORT_WorkFlowLists.json"));
                        if (File.Exists(Path.Combine(LIVEPath, "WorkFlowLists.json")))
                        {
                            ListConfig = JsonConvert.DeserializeObject<wfListConfigModel>(File.ReadAllText(LIVEPath + "\\WorkFlowLists.json"));
                        }
                        else
                        {
                            ListConfig = new wfListConfigModel();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        responseResult = ApiResp.Post("Error while trying to read the Import File (WorkflowLists)", null, ApiResult.Error);
                        break;
                    }

                    // Titles of the lists appended to the live lists while the current area is
                    // handled, whether new or renamed. The area step adds their positions and then
                    // clears the list. Replaced lists are not recorded, since they keep their old
                    // position.
                    var changedName = new List<string>();
                    try
                    {
                        foreach (var Area in configInfoFromUser)
                        {
                            //foreach user given listname in an area
                            var newAreaLists = new List<string>();
                            foreach (var ListName in Area.listNames)
                            {
                                // The second test compares references. Once the else branch below
                                // has taken NewConfig.lists as the live list, both names point to
                                // one list, and every later name also goes to the else branch.
                                if (ListConfig.lists != null && ListConfig.lists != NewConfig.lists)
                                {
                                    var OldListsIndex = ListConfig.lists.FindIndex(entry => entry.title == ListName);
                                    // A chosen name missing from the import file gives -1. The
                                    // indexing below then throws, and the outer catch turns that
                                    // into an error response.
                                    var NewListsIndex = NewConfig.lists.FindIndex(entry => entry.title == ListName);
                                    if (OldListsIndex != -1)
                                    {
                                        //list does exist in config

                                        if (replace)
                                        {
                                            if (!newWFLKeep)
                                            {
                                                // Replaced with a fresh default object. The loop
                                                // after the catch later fills its null groupAndUser
                                                // with an empty list.
                                                NewConfig.lists[NewListsIndex].allowNewWorkflow = new allowNewWorkflow();
                                            }
                                            // Overwriting at the same position keeps every area's
                                            // indexOfList pointing at this list.
                                            ListConfig.lists[OldListsIndex] = NewConfig.lists[NewListsIndex];
                                            newAreaLists.Add(ListName);
                                        }
                                        else
                                        {
                                            newAreaLists.Add(ListName);
                                            //Check if there is a list with same name already to avoid errors during import
                                            if (ListConfig.lists[OldListsIndex].title == ListName)
                                            {
                                                string availableName = CheckListNameAvailability(ListConfig, NewListsIndex, ListName);
                                                // CheckListNameAvailability always returns a
                                                // suffixed name, so the plain title is swapped for
                                                // the new one here.
                                                if (ListName != availableName)
                                                {
                                                    newAreaLists.Remove(ListName);
                                                    newAreaLists.Add(availableName);
                                                }
                                                NewConfig.lists[NewListsIndex].title = availableName;
                                                changedName.Add(availableName);
                                            }
                                            if (!newWFLKeep)
                                            {
                                                NewConfig.lists[NewListsIndex].allowNewWorkflow = new allowNewWorkflow();
                                            }
                                            // The renamed import list goes to the end of the live
                                            // lists, leaving existing positions unchanged.
                                            ListConfig.lists.Add(NewConfig.lists[NewListsIndex]);
                                        }
                                    }
                                    else
                                    {
                                        if (!newWFLKeep)
                                        {
                                            NewConfig.lists[NewListsIndex].allowNewWorkflow = new allowNewWorkflow();
                                        }
                                        // A title new to the live config is appended unchanged and
                                        // recorded as changed, so a merged area gets its position.
                                        ListConfig.lists.Add(NewConfig.lists[NewListsIndex]);
                                        newAreaLists.Add(ListName);
                                        changedName.Add(ListName);
                                    }
                                }
                                else
                                {
                                    // With no lists in the live config, all imported lists are
                                    // taken at once, so their positions match indexOfList values
                                    // in the import file; a later chosen name is one of them.
                                    if (ListConfig.lists == null)
                                    {
                                        ListConfig.lists = NewConfig.lists;
                                        foreach (var list in NewConfig.lists)
                                        {
                                            // Every imported title is added here, not only the
                                            // chosen ones.
                                            newAreaLists.Add(list.title);
                                        }
                                    }
                                    else if (!newAreaLists.Contains(ListName))
                                    {
                                        // Titles already added by the branch above are not added
                                        // twice.
                                        newAreaLists.Add(ListName);
                                    }
                                }
                            }

                            if (ListConfig.areas != null)
                            {
                                // Areas are matched by title. NewAreasIndex is -1 when the chosen
                                // area is not in the import file, and the indexing below then
                                // throws into the catch.
                                var OldAreasIndex = ListConfig.areas.FindIndex(entry => entry.title == Area.AreaName);
                                var NewAreasIndex = NewConfig.areas.FindIndex(entry => entry.title == Area.AreaName);
                                if (OldAreasIndex != -1)
                                {
                                    //if area exists
                                    if (mergeAreas)
                                    {
                                        //if should merge description: Areas are the same only lists need to be added to the Area
                                        if (ListConfig.areas[OldAreasIndex].title == Area.AreaName)
                                        {
                                            foreach (var ListName in changedName)
                                            {
                                                // Finds where the list now sits in the live lists,
                                                // using the first match by title.
                                                int ListIndexInArea = ListConfig.lists.FindIndex(entry => entry.title == ListName);
                                                // Adds the position only if the area does not
                                                // already reference it, so importing the same list
                                                // twice does not duplicate the entry.
                                                if (ListConfig.areas[OldAreasIndex].wfLists.lists.FindIndex(listentry => listentry.indexOfList == ListIndexInArea.ToString()) == -1)
                                                {
                                                    // Folder paths are blanked only when a position is
                                                    // added. An area that gains no new lists keeps its
                                                    // paths even without pathKeep.
                                                    if (!pathKeep)
                                                    {
                                                        ListConfig.areas[OldAreasIndex].doneFolder = "";
                                                        ListConfig.areas[OldAreasIndex].newFolder = "";
                                                    }
                                                    ListConfig.areas[OldAreasIndex].wfLists.lists.Add(new ListIndex()
                                                    {
                                                        indexOfList = ListIndexInArea.ToString(),
                                                        visibility = "true"
                                                    });
                                                }
                                            }
                                        }
                                        else
                                        {
                                            List<ListIndex> existingArealist = new List<ListIndex>();
                                            foreach (var ListName in Area.listNames)
                                            {
                                                var existingIndex = ListConfig.lists.FindIndex(entry => entry.title == ListName);
                                                existingArealist.Add(new ListIndex()
                                                {
                                                    indexOfList = existingIndex.ToString(),
                                                    visibility = "true"
                                                });

                                            }
                                            NewConfig.areas[NewAreasIndex].wfLists.lists = existingArealist;
                                            if (!pathKeep)
                                            {
                                                NewConfig.areas[OldAreasIndex].doneFolder = "";
                                                NewConfig.areas[OldAreasIndex].newFolder = "";
                                            }
                                            ListConfig.areas.Add(NewConfig.areas[NewAreasIndex]);
                                        }
                                        // Cleared so these titles are not added to the next area.
                                        changedName = new List<string>();
                                    }
                                    else
                                    {
                                        if (ListConfig.areas[OldAreasIndex].title == Area.AreaName)
                                        {
                                            // CheckAreaNameAvailability always adds a suffix, so
                                            // the imported area is added beside the live one, for
                                            // example "Sales" as "Sales(1)".
                                            NewConfig.areas[NewAreasIndex].title = CheckAreaNameAvailability(ListConfig, NewAreasIndex, Area.AreaName);
                                            //Area name is unavailable: add import with new Name
                                        }
                                        List<ListIndex> existingArealist = new List<ListIndex>();
                                        // indexOfList values are rebuilt from the live lists,
                                        // because positions in the import file stop matching once
                                        // lists are appended. Each title maps to its first live
                                        // position, or to -1 if absent.
                                        foreach (var ListName in newAreaLists)
                                        {
                                            var existingIndex = ListConfig.lists.FindIndex(entry => entry.title == ListName);
                                            existingArealist.Add(new ListIndex()
                                            {
                                                indexOfList = existingIndex.ToString(),
                                                visibility = "true"
                                            });
                                        }
                                        // The area object from the import file is given the
                                        // rebuilt lists and appended to the live areas.
                                        NewConfig.areas[NewAreasIndex].wfLists.lists = existingArealist;
                                        if (!pathKeep)
                                        {
                                            NewConfig.areas[NewAreasIndex].doneFolder = "";
                                            NewConfig.areas[NewAreasIndex].newFolder = "";
                                        }
                                        ListConfig.areas.Add(NewConfig.areas[NewAreasIndex]);
                                        changedName = new List<string>();
                                    }
                                }
                                else
                                {
                                    // An area new to the live config is added under its own name,
                                    // with positions rebuilt the same way.
                                    List<ListIndex> existingArealist = new List<ListIndex>();
                                    foreach (var ListName in newAreaLists)
                                    {
                                        var existingIndex = ListConfig.lists.FindIndex(entry => entry.title == ListName);
                                        existingArealist.Add(new ListIndex()
                                        {
                                            indexOfList = existingIndex.ToString(),
                                            visibility = "true"
                                        });
                                    }
                                    NewConfig.areas[NewAreasIndex].wfLists.lists = existingArealist;
                                    if (!pathKeep)
                                    {
                                        NewConfig.areas[NewAreasIndex].doneFolder = "";
                                        NewConfig.areas[NewAreasIndex].newFolder = "";
                                    }
                                    ListConfig.areas.Add(NewConfig.areas[NewAreasIndex]);
                                    changedName = new List<string>();
                                }
                            }
                            else
                            {
                                // With no areas in the live config, the chosen imported area is
                                // taken unchanged, along with its original indexOfList values;
                                // later chosen areas are added to it as new ones.
                                ListConfig.areas = NewConfig.areas.FindAll(entry => entry.title == Area.AreaName);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        // The full exception text goes to IMPORT_ERR_Lists.txt in the current
                        // directory. The content type is set here because this return skips the
                        // one at the end of the method. ListConfig may already hold part of the
                        // merge.
                        File.WriteAllText("IMPORT_ERR_Lists.txt", e.ToString());
                        responseResult = ApiResp.Post("Error while trying to Import the Config (WorkflowLists)", null, ApiResult.Error);
                        WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
                        return responseResult;
                    }
                    // Fills null member collections so the returned JSON has empty arrays. This
                    // loop is outside the try, so ListConfig.lists must be set, and each list's
                    // allowNewWorkflow and userVisibility must be non-null.
                    foreach (var item in ListConfig.lists)
                    {
                        if (item.allowNewWorkflow.groupAndUser == null)
                        {
                            item.allowNewWorkflow.groupAndUser = new List<groupAndUser>();
                        }
                        if (item.userVisibility.groupAndUser == null)
                        {
                            item.userVisibility.groupAndUser = new List<groupAndUser>();
                        }
                        if (item.export == null)
                        {
                            // A list without export settings gets ExportCSV "false".
                            item.export = new export() { ExportCSV = "false" };
                        }
                    }
                    responseResult = ApiResp.Post(ListConfig, null, ApiResult.Success);
                    break;
                case "tables":
                    var configInfoTablesFromUser = new List<wfTableConfigModel>();
                    var FinalTables = new List<string>();
                    //ArraySyntax to JSON Object Syntax
                    try
                    {
                        // The body is an array of table names to import. The import file, from the
                        // import folder of the current directory, is converted to entryName/items
                        // pairs as in DecomposeExportConfigLogic.
                        FinalTables = JsonConvert.DeserializeObject<List<string>>(call.Content.ToString());
                        foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, ItemModel>>(File.ReadAllText(Directory.GetCurrentDirectory() + "\\import\\IMPORT_WorkflowTables.json")))
                        {
                            configInfoTablesFromUser.Add(new wfTableConfigModel() { entryName = item.Key, items = item.Value });
                        }
                        if (File.Exists(Path.Combine(LIVEPath, "WorkFlowTables.json")))
                        {
                            try
                            {
                                // Deserialisation finishes before the loop starts. A live file
                                // that is not an object keyed by table name therefore throws
                                // before anything is added, and TableConfig stays empty.
                                foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, ItemModel>>(File.ReadAllText(LIVEPath + "\\WorkflowTables.json")))
                                {
                                    TableConfig.Add(new wfTableConfigModel() { entryName = item.Key, items = item.Value });

                                }
                            }
                            catch (Exception e)
                            {
                                // The import continues with the empty TableConfig, and the live
                                // file's text is copied to ErrorImportTables.txt in the current
                                // directory.
                                Console.WriteLine(e.ToString());
                                if (File.ReadAllText(LIVEPath + "\\WorkflowTables.json") == "[]")
                                {
                                    TableConfig = new List<wfTableConfigModel>();
                                }
                                File.WriteAllText("ErrorImportTables.txt", File.ReadAllText(LIVEPath + "\\WorkflowTables.json"));
                            }
                        }
                        else
                        {
                            TableConfig = new List<wfTableConfigModel>();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        responseResult = ApiResp.Post("Error while trying to read the Import File (WorkflowTables)", null, ApiResult.Error);
                        break;
                    }

                    try
                    {
                        foreach (var tableName in FinalTables)
                        {
                            // Names not found in the import file are skipped without error.
                            var configIndex = configInfoTablesFromUser.FindIndex(t => t.entryName == tableName);
                            if (configIndex != -1)
                            {
                                // With no live tables, each found import table is simply appended.
                                if (TableConfig.Count == 0)
                                {
                                    TableConfig.Add(configInfoTablesFromUser[configIndex]);
                                }
                                else
                                {
                                    var importedTableIndex = TableConfig.FindIndex(t => t.entryName == tableName);
                                    if (importedTableIndex == -1)
                                    {
                                        TableConfig.Add(configInfoTablesFromUser[configIndex]);
                                    }
                                    else
                                    {
                                        // replace overwrites the live table in place, keeping its
                                        // position.
                                        if (replace)
                                        {
                                            TableConfig[importedTableIndex] = configInfoTablesFromUser[configIndex];
                                        }
                                        else
                                        {
                                            // The live entry was found by this name, so the rename
                                            // always happens. For example, "temp_2" becomes
                                            // "temp_2(1)", and items.TemplateName is set to match
                                            // before the table is appended.
                                            if (TableConfig[importedTableIndex].entryName == tableName)
                                            {
                                                var availableName = CheckTableNameAvailability(TableConfig, configIndex, tableName);
                                                configInfoTablesFromUser[configIndex].entryName = availableName;
                                                configInfoTablesFromUser[configIndex].items.TemplateName = availableName;
                                            }
                                            TableConfig.Add(configInfoTablesFromUser[configIndex]);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        // Same handling as for lists: the exception text goes to
                        // IMPORT_ERR_Tables.txt, and the content type is set before the early
                        // return.
                        File.WriteAllText("IMPORT_ERR_Tables.txt", e.ToString());
                        responseResult = ApiResp.Post("Error while trying to Import the Config (WorkflowTables)", null, ApiResult.Error);
                        WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
                        return responseResult;
                    }
                    // Returns every live table plus the imported ones, not only the chosen names.
                    responseResult = ApiResp.Post(TableConfig, null, ApiResult.Success);
                    break;
                default:
                    Console.WriteLine("not supported");
                    responseResult = ApiResp.Post("Import not supported for: " + type, null, ApiResult.Error);
                    break;
            }
            // WebOperationContext.Current is only set during a WCF web operation.
            // ImportConfigLogic must run inside one; elsewhere Current is null and this line
            // throws.
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            return responseResult;

        }
        /// <summary>
        /// Tries BaseName(1), BaseName(2) and so on, and returns the first title not found in
        /// Config.lists. The result always carries a suffix, even when BaseName itself is free.
        /// Config.lists must be non-null.
        /// </summary>
        static string CheckListNameAvailability(wfListConfigModel Config, int ListIndex, string BaseName)
        {
            var available = false;
            int i = 1;
            string ReturnName = BaseName;
            while (available == false)
            {
                string newListName = BaseName + "(" + i.ToString() + ")";
                if (Config.lists.FindIndex(entry => entry.title == newListName) == -1)
                {
                    available = true;
                    ReturnName = newListName;
                }
                i++;
            }

            return ReturnName;
        }
        /// <summary>
        /// Runs the same search over Config.areas titles: with "Sales" and "Sales(1)" taken, it
        /// returns "Sales(2)".
        /// </summary>
        static string CheckAreaNameAvailability(wfListConfigModel Config, int AreaIndex, string BaseName)
        {
            var available = false;
            int i = 1;
            string ReturnName = BaseName;
            while (available == false)
            {
                string newListName = BaseName + "(" + i.ToString() + ")";
                if (Config.areas.FindIndex(entry => entry.title == newListName) == -1)
                {
                    available = true;
                    ReturnName = newListName;
                }
                i++;
            }

            return ReturnName;
        }
        /// <summary>
        /// Runs the same suffix search over the entryName values of Config.
        /// </summary>
        static string CheckTableNameAvailability(List<wfTableConfigModel> Config, int TableIndex, string BaseName)
        {
            var available = false;
            int i = 1;
            string ReturnName = BaseName;
            while (available == false)
            {
                string newTableName = BaseName + "(" + i.ToString() + ")";
                if (Config.FindIndex(entry => entry.entryName == newTableName) == -1)
                {
                    available = true;
                    ReturnName = newTableName;
                }
                i++;
            }

            return ReturnName;
        }
        /// <summary>
        /// Both paths are read from Settings when the type is initialised. LIVEPath is the folder
        /// holding WorkFlowLists.json and WorkFlowTables.json.
        /// </summary>
        public static readonly string DEBUGPath = Settings.DEBUGPath;
        public static readonly string LIVEPath = Settings.LIVEPath;

        /// <summary>
        /// Shared by all callers: filled by DecomposeExportConfigLogic, read by ExportConfigLogic
        /// and rebuilt by ImportConfigLogic.
        /// </summary>
        public static wfListConfigModel ListConfig = new wfListConfigModel();
        /// <summary>
        /// Holds the list config from the last request body summarised by
        /// DecomposeImportConfigLogic.
        /// </summary>
        public static wfListConfigModel ImportListConfig = new wfListConfigModel();

        /// <summary>
        /// Table counterpart of ListConfig, with the same writers and reader.
        /// </summary>
        public static List<wfTableConfigModel> TableConfig = new List<wfTableConfigModel>();
        public static List<wfTableConfigModel> ImportTableConfig = new List<wfTableConfigModel>();

    }
}
