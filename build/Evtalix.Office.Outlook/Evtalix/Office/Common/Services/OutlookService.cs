/*
 * Reads and deletes Outlook items through the session passed in by the application wrapper's
 * DoRedemption, and inspects conversations through the Outlook interop. GetInFolders runs one SQL
 * query against each folder's MAPI table. The query filters by message class and, optionally, by
 * an entity id column, and each result row becomes an EntryWrapper. DeleteEntityInFolders passes
 * the entry ids of those matches to DeleteEntry, which opens each message in the store and deletes
 * it. Recordset fields are read through a helper that turns any read error into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Office.Outlook;
using Evtalix.Office.Common.Wrappers;
using Evtalix.Framework;
using NLog;

namespace Evtalix.Office.Common.Services
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public class OutlookService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These names serve both as selected columns in the query and as keys when reading the
        /// recordset fields.
        /// </summary>
        public static string Entry_ID = "EntryID";
        public static string Entry_Subject = "Subject";
        private readonly OlApplicationWrapper _application;

        public OutlookService(OlApplicationWrapper application)
        {
            _application = application;
        }

        public IEnumerable<EntryWrapper> GetInFolders(string storeId, IEnumerable<string> folderId, string entityIdField, string messageClass, int? entityId = null)
        {
            var entries = new List<EntryWrapper>();

            // Double-quotes the field name so it can stand as a column name in the query, e.g.
            // EntityId becomes "EntityId".
            var entityIdColumn = $@"""{entityIdField}""";

            var columns = new[] { Entry_ID, Entry_Subject, entityIdColumn }; ;

            // With no folders, an empty list is returned and no session is opened.
            if (!folderId.Any())
                return entries;

            // Doubles single quotes so the value fits inside a single-quoted SQL literal, e.g.
            // O'Brien becomes O''Brien.
            var safeMessageClass = messageClass?.Replace("'", "''");

            _application.DoRedemption(session =>
            {
                var store = session.Stores.GetStoreFromID(storeId);

                foreach (var item in folderId.ToList())
                {
                    var folder = store.GetFolderFromID(item);
                    var table = folder.Items.MAPITable;

                    string query = $"SELECT { string.Join(", ", columns) } FROM Folder";

                    // With entity id 7 the filter reads WHERE "EntityId" = '7' AND [MessageClass]
                    // = '...'. The id is compared as a string literal.
                    if (entityId.IsNotEmptyOrNullId())
                    {
                        query += $@" WHERE {entityIdColumn} = '{entityId}' AND [MessageClass] = '{safeMessageClass}'";
                    }
                    else
                    {
                        query += $@" WHERE [MessageClass] = '{safeMessageClass}'";
                    }

                    dynamic recordset = null;

                    recordset = table.ExecSQL(query);

                    // MoveNext advances the cursor. Without it this loop would never reach EOF.
                    while (!recordset.EOF)
                    {
                        // Arguments go in the order entity id, entry id, subject. A field that
                        // cannot be read becomes an empty string.
                        var x = new EntryWrapper(
                            GetStringByRecordsetSafe(recordset, entityIdField),
                            GetStringByRecordsetSafe(recordset, Entry_ID),
                            GetStringByRecordsetSafe(recordset, Entry_Subject)
                            );

                        entries.Add(x);

                        recordset.MoveNext();
                    }
                }
            }, true);
    
            return entries;
        }

        public void DeleteEntityInFolders(string storeId, IEnumerable<string> folderId, string entityIdField, string messageClass,int entityId)
        {
            // The entity id narrows the search, and every match across all the given folders is
            // deleted.
            var entryies = GetInFolders(storeId, folderId, entityIdField, messageClass,entityId);


            DeleteEntry(storeId, entryies.Select(x => x.EntryId).ToArray());
        }

        public void DeleteEntry(string storeId, params string[] entryId)
        {
            if (!entryId.Any())
                return;

            _application.DoRedemption(session =>
            {
                var store = session.Stores.GetStoreFromID(storeId);

                foreach (
                    var id in entryId)
                {
                    // Returning here leaves the whole session callback, so ids after an empty one
                    // are not deleted.
                    if (id.IsNullOrEmpty())
                    {
                        _logger.Warn("Try delete by empty id.");
                        return;
                    }

                    var item = store.GetMessageFromID(id);

                    // A failed delete is logged, and the loop goes on with the next id.
                    try
                    {
                        item.Delete();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "An error while delete an item '" + id + "'");
                    }
                }
            }, true);
        }

        /// <summary>
        /// Logs the row count and the first row's subject and modification time, then walks the
        /// root mail items. The result is an empty string on every path, including a null
        /// conversation.
        /// </summary>
        public string GetLastConversationText(Outlook.Conversation conv)
        {
            if (conv != null )
            {
                Outlook.Table table = conv.GetTable();


                table.Columns.Add("HTMLBody");
                table.Columns.Add("Body");

                int itemsCount = table.GetRowCount();

                _logger.Debug("Conversation Items Count: " + itemsCount.ToString());

                table.MoveToStart();

                if (!table.EndOfTable)
                {
                    Outlook.Row row = table.GetNextRow();
                    _logger.Debug("Item: " + row["Subject"] + " Modified: " + row["LastModificationTime"]);
                }


                Outlook.SimpleItems rootItems = conv.GetRootItems();
                foreach (var item in rootItems)
                {
                    if (item is Outlook.MailItem)
                    {
                        var lastMailItem = item as Outlook.MailItem;

                        var childItems = conv.GetChildren(lastMailItem);

                        var text = lastMailItem.Body;
                    }
                    



                }
            }
            


            return "";
        }



        /// <summary>
        /// Any exception while reading the field, such as a missing column, yields an empty string
        /// instead of propagating.
        /// </summary>
        private string GetStringByRecordsetSafe(dynamic recordset, string key)
        {
            try
            {
                return Convert.ToString(recordset.Fields[key].Value);
            }catch { }


            return string.Empty;
        }
    }
}
