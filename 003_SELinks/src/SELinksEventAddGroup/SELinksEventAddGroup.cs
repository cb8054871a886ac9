/*
 * Keeps the Group choices of the Site Links list in step with user input. When an item is added,
 * its Group value is compared, ignoring case, with each existing choice. A value that matches none
 * of them is appended to the choice field, so later items can pick it from the dropdown.
 * Exceptions are swallowed so the base handler still runs.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;

namespace SELinks.SELinksEventAddGroup
{
    public class SELinksEventAddGroup : SPItemEventReceiver
    {
        public override void ItemAdded(SPItemEventProperties properties)
        {
            try
            {
                if (properties.ListTitle == "Site Links")
                {


                    SPListItem listItem = properties.ListItem;
                    string group = listItem["Group"] as string;
                    Boolean isNewGroup = true;
                    // Elevation lets the field schema change succeed even when the adding user may
                    // only edit items.
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        using (SPSite site = new SPSite(properties.SiteId))
                        {
                            SPWeb web = site.OpenWeb(properties.RelativeWebUrl);
                            web.AllowUnsafeUpdates = true;

                            SPList linksList = web.Lists["Site Links"];

                            SPFieldChoice groupField = (SPFieldChoice)linksList.Fields["Group"];

                            foreach (string choice in groupField.Choices)
                            {
                                if (choice.ToLower() == group.ToLower())
                                    isNewGroup = false;
                            }
                            if (isNewGroup)
                            {
                                groupField.Choices.Add(group);
                                groupField.Update();
                            }
                            web.Dispose();
                        }

                    });
                }

            }
            catch(Exception)
            {
            }
            base.ItemAdded(properties);
        }
    }
}
