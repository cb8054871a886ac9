// Stand-in for SharePoint's users, groups, permissions, sandboxed solutions, features and web templates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// In this stub GetByID throws InvalidOperationException from First when no user has the ID,
    /// where SharePoint throws an SPException.
    /// </summary>
    public class SPUser
    {
        internal SPUser(string loginName) => LoginName = loginName;

        internal SPUser(XElement element) : this((string)element.Attribute("LoginName"))
        {
            ID = (int?)element.Attribute("ID") ?? 0;
            Email = (string)element.Attribute("Email") ?? "";
        }

        public int ID { get; private set; }

        public string LoginName { get; private set; }

        public string Email { get; private set; } = "";
    }

    public class SPUserCollection : List<SPUser>
    {
        internal SPUserCollection(IEnumerable<XElement> users) : base(users.Select(u => new SPUser(u))) { }

        public SPUser GetByID(int id) => this.First(u => u.ID == id);
    }

    public class SPGroup
    {
        internal SPGroup(XElement element)
        {
            Name = (string)element.Attribute("Name");
            Users = new SPUserCollection(element.Elements("User"));
        }

        public string Name { get; private set; }

        public SPUserCollection Users { get; private set; }
    }

    public class SPGroupCollection : List<SPGroup>
    {
        internal SPGroupCollection(XElement web) : base(web.Elements("Group").Select(g => new SPGroup(g))) { }
    }

    public class SPRoleDefinition
    {
        internal SPRoleDefinition(string name) => Name = name;

        internal string Name { get; private set; }
    }

    public class SPRoleDefinitionCollection
    {
        /// <summary>
        /// Any name gives a role definition in this stub, with no lookup, where SharePoint looks
        /// the name up among the web's role definitions.
        /// </summary>
        public SPRoleDefinition this[string name] => new SPRoleDefinition(name);
    }

    public class SPRoleAssignment
    {
        public SPRoleAssignment(SPUser principal) => Member = principal;

        internal SPUser Member { get; private set; }

        public List<SPRoleDefinition> RoleDefinitionBindings { get; } = new List<SPRoleDefinition>();
    }

    public class SPRoleAssignmentCollection
    {
        readonly XElement web;

        internal SPRoleAssignmentCollection(XElement web) => this.web = web;

        public void Add(SPRoleAssignment roleAssignment)
        {
            web.Add(roleAssignment.RoleDefinitionBindings.Select(r => new XElement("RoleAssignment",
                new XAttribute("Member", roleAssignment.Member.LoginName), new XAttribute("Role", r.Name))));
            SPStore.Save(web);
        }
    }

    public class SPUserSolution
    {
        internal SPUserSolution(Guid id) => SolutionId = id;

        public Guid SolutionId { get; private set; }
    }

    public class SPUserSolutionCollection
    {
        readonly XElement site;

        internal SPUserSolutionCollection(XElement site) => this.site = site;

        /// <summary>Adds the package held by the solution gallery's item to the site's solutions.</summary>
        public SPUserSolution Add(int solutionGalleryItemId)
        {
            // The stub records a fresh GUID, not the package's own solution ID, and does not
            // activate the package as SharePoint does.
            Guid id = Guid.NewGuid();
            site.Add(new XElement("Solution", new XAttribute("ID", id), new XAttribute("ItemID", solutionGalleryItemId)));
            SPStore.Save(site);
            return new SPUserSolution(id);
        }
    }

    public enum SPFeatureScope { Site }

    public enum SPFeatureDefinitionScope { Site }

    public class SPFeatureDefinition
    {
        public Guid Id { get; private set; }

        public Guid SolutionId { get; private set; }

        public SPFeatureScope Scope { get; private set; }
    }

    public class SPFeatureDefinitionCollection : List<SPFeatureDefinition> { }

    public class SPFeatureCollection
    {
        readonly XElement site;

        internal SPFeatureCollection(XElement site) => this.site = site;

        /// <summary>
        /// The force and featdefScope arguments are ignored in this stub and no feature receiver
        /// runs; the ID is only recorded.
        /// </summary>
        public void Add(Guid featureId, bool force, SPFeatureDefinitionScope featdefScope)
        {
            site.Add(new XElement("Feature", new XAttribute("ID", featureId)));
            SPStore.Save(site);
        }
    }

    public class SPWebTemplate
    {
        public string Name { get; private set; }

        public string Title { get; private set; }
    }

    public class SPWebTemplateCollection : List<SPWebTemplate> { }

    public class SPFeature
    {
        public object Parent { get; set; }
    }
}
