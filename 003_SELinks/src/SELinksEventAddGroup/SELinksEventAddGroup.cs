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
                    string categ = listItem["Group"] as string;
                    Boolean flag = true;
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        using (SPSite site = new SPSite(properties.SiteId))
                        {
                            SPWeb web = site.OpenWeb(properties.RelativeWebUrl);
                            web.AllowUnsafeUpdates = true;

                            SPList List = web.Lists["Site Links"];

                            SPFieldChoice choice = (SPFieldChoice)List.Fields["Group"];

                            foreach (Object o in choice.Choices)
                            {
                                String choice_item = (string)o;
                                if (choice_item.ToLower() == categ.ToLower())
                                    flag = false;
                            }
                            if (flag)
                            {
                                choice.Choices.Add(categ);
                                choice.Update();
                            }
                            web.Dispose();
                        }

                    });
                }

            }
            catch(Exception e)
            {
                String error = e.Message;
            }
            base.ItemAdded(properties);
        }
    }
}
