// Stand-in for SharePoint's user profile service: profiles are kept in the content file; an account
// without one gets a new profile, kept when it is committed.
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace Microsoft.Office.Server.UserProfiles
{
    public class UserProfileManager
    {
        /// <summary>
        /// The service context is ignored in this stub; profiles come straight from the content
        /// file.
        /// </summary>
        public UserProfileManager(SPServiceContext serviceContext) { }

        public UserProfile GetUserProfile(string strAccountName) => new UserProfile(
            SPStore.Farm.Elements("Profile").FirstOrDefault(p => (string)p.Attribute("Account") == strAccountName)
            ?? new XElement("Profile", new XAttribute("Account", strAccountName)));
    }

    public class UserProfile
    {
        readonly XElement El;

        internal UserProfile(XElement element) => El = element;

        public UserProfileValueCollection this[string strPropName] => new UserProfileValueCollection(El, strPropName);

        public void Commit()
        {
            if (El.Parent == null)
                SPStore.Farm.Add(El);
            SPStore.Save(El);
        }
    }

    public class UserProfileValueCollection
    {
        readonly XElement profile;
        readonly string name;

        internal UserProfileValueCollection(XElement profile, string name)
        {
            this.profile = profile;
            this.name = name;
        }

        public object Value
        {
            get => profile.Elements("Property").Where(p => (string)p.Attribute("Name") == name).Select(p => p.Value).FirstOrDefault();
            set
            {
                profile.Elements("Property").Where(p => (string)p.Attribute("Name") == name).Remove();
                profile.Add(new XElement("Property", new XAttribute("Name", name), value));
            }
        }
    }
}
