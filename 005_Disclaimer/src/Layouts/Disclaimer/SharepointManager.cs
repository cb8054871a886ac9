/*
 * Static helpers for lists on the current SharePoint web. GetCurrentWeb opens a fresh web with
 * unsafe updates allowed. CreateNewList and GetList use it, close it and swallow exceptions,
 * returning Guid.Empty or null. ManageList and GetListItem build on GetList, while ListExists and
 * WebExists inspect a web or site passed in.
 */
namespace Disclaimer.Layouts.Disclaimer
{
    using System;
    using Microsoft.SharePoint;
    using System.Data;
    using System.Linq;
    using System.Web;
    using Microsoft.SharePoint.WebControls;
    using System.Security.Permissions;

    public class SharepointManager
    {
        /// <summary>
        /// Each call returns a new SPWeb that the caller must close.
        /// </summary>
        public static SPWeb GetCurrentWeb()
        {
            SPSite site = SPContext.Current.Site;
            SPWeb currentWeb = site.OpenWeb();
            currentWeb.AllowUnsafeUpdates = true;
            return currentWeb;
        }

        /// <summary>
        /// Returns the new list's ID, or Guid.Empty when any exception is thrown, since the catch
        /// keeps the initial value.
        /// </summary>
        public static Guid CreateNewList(string listName, string listDescription, SPListTemplateType type)
        {
            Guid listId = Guid.Empty;
            try
            {
               SPWeb currentWeb =  SharepointManager.GetCurrentWeb();
                listId = currentWeb.Lists.Add(listName, listDescription, type);
                currentWeb.Close();
            }
            catch
            {
            }
            return listId;
        }

        /// <summary>
        /// The title indexer throws for an unknown list, so a missing list yields null here.
        /// </summary>
        public static SPList GetList(string listName)
        {
            SPList list = null;
            try
            {
               SPWeb currentWeb =  SharepointManager.GetCurrentWeb();
                list = currentWeb.Lists[listName];
                currentWeb.Close();
            }
            catch
            {
            }
            return list;
        }

        /// <summary>
        /// A field whose internal name already exists is not added again, so repeated calls add it
        /// only once.
        /// </summary>
        public static bool ManageList(string listName, SPField field)
        {
            bool isAdded = false;
            SPList currentList = SharepointManager.GetList(listName);
            // GetList returns null when the list is missing; true only when the field is added.
            if (currentList != null && !currentList.Fields.ContainsField(field.InternalName))
            {
                currentList.Fields.Add(field);
                isAdded = true;
            }

            return isAdded;
        }

        /// <summary>
        /// Only a missing list yields null; an unknown item ID still throws from GetItemById.
        /// </summary>
        public static SPListItem GetListItem(int itemId, string listName)
        {
            SPList list = SharepointManager.GetList(listName);

            if (list != null)
                return list.Items.GetItemById(itemId);
            else
                return null;
        }

        public static void UpdateItem(SPListItem listItem, string listName)
        {
            SPList list = SharepointManager.GetList(listName);
        }

        public static bool ListExists(SPWeb web, string listName)
        {
            // Ordinal, case-sensitive Title match over every list, so 'disclaimer' does not match
            // 'Disclaimer'.
            return web.Lists.Cast<SPList>().Any(list => string.Equals(list.Title, listName));
        }

        public static bool WebExists(SPSite site, string webName)
        {
            // Opens the site collection's webs in turn, compares each Name ordinally and disposes each web.
            return site.AllWebs.Cast<SPWeb>().Any(web => { using (web) return string.Equals(web.Name, webName); });
        }

    }
}
