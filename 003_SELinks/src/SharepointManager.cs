/*
 * Static helpers around the SharePoint object model for the current request's site. They open the
 * current web, create and fetch lists, add fields and calendar items, and check whether a list or
 * web exists. Most helpers open their own web through GetCurrentWeb and close it themselves.
 * CreateNewList and GetList catch every exception and return Guid.Empty or null, which the calling
 * helpers test before going on.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;

namespace SELinks
{
    public class SharepointManager
    {
  
        /// <summary>
        /// Each call opens a new SPWeb with unsafe updates allowed, so the caller owns it and must
        /// close or dispose it.
        /// </summary>
        public static SPWeb GetCurrentWeb()
        {
            SPSite thisSite = SPContext.Current.Site;
            SPWeb thisWeb = thisSite.OpenWeb();
            thisWeb.AllowUnsafeUpdates = true;
            return thisWeb;
        }

        public static Guid CreateNewList(string listName, string listDescription, SPListTemplateType type)
        {
            var returnValue = Guid.Empty;

            try
            {
                var web = GetCurrentWeb();
                returnValue = web.Lists.Add(listName, listDescription, type);
                web.Close();
            }
            catch { }

            return returnValue;
        }

        public static SPList GetList(string listName)
        {
            SPList returnValue = null;
            try
            {
                var web = GetCurrentWeb();
                returnValue = web.Lists[listName];
                web.Close();
            }
            catch { }
            return returnValue;
        }

        /// <summary>
        /// Returns true only when the field was added, and false when the list is missing or
        /// already has a field with that internal name.
        /// </summary>
        public static bool ManageList(string listName, SPField field)
        {
            var returnValue = false;
            SPList myList = GetList(listName);
            if (myList != null && !myList.Fields.ContainsField(field.InternalName))
            {
                myList.Fields.Add(field);
                returnValue = true;
            }
            return returnValue;
        }

        public static SPListItem GetListItem(int itemId, string listName)
        {
            SPList list = GetList(listName);
            if (list != null)
                return list.Items.GetItemById(itemId);
            return null;
        }
        public static void UpdateItem(SPListItem listItem, string listName)
        {
            var list = GetList(listName);

        }
        /// <summary>
        /// Values are set by field display name and the current user is assigned. SystemUpdate
        /// saves without changing the Modified and Modified By values.
        /// </summary>
        public static void AddCalendarEvent(string title, DateTime start, DateTime end, string description, string location)
        {
            SPSite oSite = SPContext.Current.Site;
            SPWeb oWebsite = oSite.OpenWeb();
            oWebsite.AllowUnsafeUpdates = true;
            SPList oList = oWebsite.Lists["Calendar"];

            SPListItem oListItem = oList.Items.Add();
            oListItem["Location"] = location;
            oListItem["Start Time"] = start;
            oListItem["End Time"] = end;
            oListItem["Description"] = description;
            oListItem["Title"] = title;

            SPUser assignee = oWebsite.SiteUsers.GetByID(oWebsite.CurrentUser.ID);
            if (assignee != null) oListItem["Assigned To"] = assignee.ID;
            oListItem.SystemUpdate();

            oWebsite.Close();

        }

        public static bool ListExists(SPWeb web, string listName)
        {

            return web.Lists.Cast<SPList>().Any(list => string.Equals(list.Title, listName));
        }

        public static bool WebExists(SPSite site, string webName)
        {
            // Each SPWeb enumerated from AllWebs is disposed inside the lambda, and Any stops at
            // the first name match.
            return site.AllWebs.Cast<SPWeb>().Any(web => { using (web) return string.Equals(web.Name, webName); });
        }

    }
}
