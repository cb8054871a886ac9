/*
 * Runs a literature search against either the Bing web search service or the UKPMC OpenSearch RSS
 * feed, shows one page of results in a grid, and lets users bookmark chosen results or save the
 * query to SharePoint lists. Between postbacks, search state lives only in ViewState:
 * "CurrentSearch" picks the source, "offset", "total" and "itemsperpage" drive paging, and
 * "ukpmcpage" selects the UKPMC feed page. The uint fields offset and total are rebuilt from
 * ViewState on each request. The search button, the source links and a query-string replay call
 * ResetValues first, and then one of the two SearchAndBind methods, which fill the grid and the
 * "x-y of n" label and set the Prev/Next buttons through EnableDisableButtons. On first load the
 * page can replay a saved query from the keys key1 to key4, which btnSave_Click writes into the
 * saved URL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using MetaSearch.searchbing;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.XPath;


namespace MetaSearch.Search_Literature
{
    public class Search_LiteratureUserControl : UserControl
    {
       
        /// <summary>
        /// Zero-based index of the first result on the current page. It holds only for one request,
        /// so Prev/Next reload it from ViewState["offset"], and the page label and
        /// EnableDisableButtons read this field, not their offset parameter.
        /// </summary>
        uint offset;
        /// <summary>
        /// Total hit count reported by the last search, copied to ViewState["total"] so that
        /// btnNext_Click can read it back on the next postback.
        /// </summary>
        uint total;

        protected MultiView mvwStudyPlanning;
        protected View vwReviewLiterature;
        protected Panel pnlReviewLiterature;
        protected TextBox txtSearch;
        protected ImageButton btnSearch;
        protected ImageButton btnSaveQuery;
        protected HtmlGenericControl divmessage;
        protected CheckBoxList chkSearchSources;
        protected LinkButton lnkBingSearch;
        protected LinkButton lnkUKPMCSearch;
        protected Label lblPageText;
        protected LinkButton lnkSaveBookmarks;
        protected Label lblResults;
        protected GridView grdUKPMCSearch;
        protected GridView grdBingSearch;
        protected ImageButton btnPrev;
        protected ImageButton btnNext;
        protected View vwSaveQuery;
        protected Panel pnlQueryDesc;
        protected Label lblSaveQuery;
        protected Label lblQueryTitle;
        protected TextBox txtQuery;
        protected Label lblQueryDesc;
        protected TextBox txtQueryDesc;
        protected ImageButton btnSave;
        protected ImageButton btnCancel;

        /// <summary>
        /// Does its work only on the first request: it makes sure both SharePoint lists exist,
        /// picks Bing as the default tab, and, when key1 is present, replays a saved search.
        /// Postbacks rely on ViewState and the event handlers instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    pnlQueryDesc.Visible = false;
                  
                    // Runs before any search, so the save and bookmark handlers can find the
                    // "Bookmarks" and "Saved Queries" lists later. Each method catches its own
                    // failure and only sets lblResults, so the page still loads.
                    AddBookmarksList();
                    AddSavedQueryList();
                  
                    // Set before the query-string check so that ViewState["CurrentSearch"] is
                    // never null later; SearchAndBindText, btnSave_Click and
                    // lnkSaveBookmarks_Click all call ToString on it.
                    this.ViewState["CurrentSearch"] = "bing";
                    lnkUKPMCSearch.Attributes.Add("style", "font-weight:normal;");
                    lnkBingSearch.Attributes.Add("style", "font-weight:bold;");

                    // key1 carries the search text; the replay runs only when it is non-empty. The
                    // key names match those built in btnSave_Click.
                    if (Request.QueryString["key1"] != "" && Request.QueryString["key1"] != null)
                    {
                        txtSearch.Text = Request.QueryString["key1"];
                        lblResults.Text = string.Empty;
                        lblPageText.Text = string.Empty;
                        this.ViewState["offset"] = 0;
                        this.ViewState["total"] = 0;
                        offset = 0;

                        if (Request.QueryString["key2"] != "" && Request.QueryString["key2"] != null)
                        {
                            // Any key2 value other than exactly "bing" sends the replay down the
                            // UKPMC branch below.
                            this.ViewState["CurrentSearch"] = Request.QueryString["key2"];
                        }
                        if (Request.QueryString["key3"] != "" && Request.QueryString["key3"] != null)
                        {
                            // Item 0 is the Bing source and item 1 the UKPMC source, going by the
                            // links each one reveals. Convert.ToBoolean accepts "true" or "false"
                            // in any case; other text throws, and the outer catch then shows the
                            // message and skips setting the active view.
                            chkSearchSources.Items[0].Selected = Convert.ToBoolean(Request.QueryString["key3"]);
                            if (chkSearchSources.Items[0].Selected == true)
                                lnkBingSearch.Visible = true;
                        }
                        if (Request.QueryString["key4"] != "" && Request.QueryString["key4"] != null)
                        {
                            chkSearchSources.Items[1].Selected = Convert.ToBoolean(Request.QueryString["key4"]);
                            if (chkSearchSources.Items[1].Selected == true)
                                lnkUKPMCSearch.Visible = true;
                        }

                        // The replay picks the tab from key2 alone. ResetValues must run first
                        // because it sets ViewState["ukpmcpage"] to 1, which the UKPMC request
                        // reads.
                        if (this.ViewState["CurrentSearch"].ToString() == "bing")
                        {
                            ResetValues();
                            SearchAndBindBingText(offset);
                            grdBingSearch.Visible = true;
                            grdUKPMCSearch.Visible = false;
                            lnkUKPMCSearch.Attributes.Add("style", "font-weight:normal;");
                            lnkBingSearch.Attributes.Add("style", "font-weight:bold;");
                        }
                        else
                        {
                            ResetValues();
                            SearchAndBindUKPMCText(offset);
                            grdBingSearch.Visible = false;
                            grdUKPMCSearch.Visible = true;
                            lnkUKPMCSearch.Attributes.Add("style", "font-weight:bold;");
                            lnkBingSearch.Attributes.Add("style", "font-weight:normal;");
                        }
                    }
                    // Index 0 is the results view; btnSaveQuery_Click switches to index 1, the
                    // save-query form.
                    mvwStudyPlanning.ActiveViewIndex = 0;
                }
                catch (Exception ex)
                {

                    // The exception text is shown in place of results.
                    lblResults.Text = ex.Message;
                }

            }


        }
        /// <summary>
        /// Renders an alert by adding a Label whose text is a script block to the page's controls,
        /// so the alert fires when the browser loads the response. Every caller in this class
        /// passes fixed text.
        /// </summary>
        private void MessageBox(string msg)
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + msg + "')</script>";
            Page.Controls.Add(lbl);
        }
        /// <summary>
        /// Switching tabs reruns the search from the first result. The ViewState source is set last
        /// so that paging and bookmarking afterwards act on the UKPMC grid.
        /// </summary>
        protected void lnkUKPMCSearch_Click(object sender, EventArgs e)
        {
            ResetValues();
            SearchAndBindUKPMCText(offset);
            grdBingSearch.Visible = false;
            grdUKPMCSearch.Visible = true;
            lnkUKPMCSearch.Attributes.Add("style", "font-weight:bold;");
            lnkBingSearch.Attributes.Add("style", "font-weight:normal;");
            this.ViewState["CurrentSearch"] = "UKPMC";
        }
        /// <summary>
        /// Same as the UKPMC link, but for Bing.
        /// </summary>
        protected void lnkBingSearch_Click(object sender, EventArgs e)
        {
            ResetValues();
            SearchAndBindBingText(offset);
            grdBingSearch.Visible = true;
            grdUKPMCSearch.Visible = false;
            lnkUKPMCSearch.Attributes.Add("style", "font-weight:normal;");
            lnkBingSearch.Attributes.Add("style", "font-weight:bold;");
            this.ViewState["CurrentSearch"] = "bing";
        }
        /// <summary>
        /// A new search always starts at the first page, because ResetValues zeroes offset before
        /// it is passed on.
        /// </summary>
        protected void btnSearch_Click(object sender, ImageClickEventArgs e)
        {
                
            ResetValues();
            SearchAndBindText(offset);

        }

        /// <summary>
        /// Picks the source from the two checkboxes. With only UKPMC checked it searches UKPMC, and
        /// with only Bing checked it searches Bing. With both checked, the tab last chosen
        /// (ViewState "CurrentSearch") decides; with neither checked, or an empty search box, it
        /// shows an alert. Both the search button and Prev/Next call it, so paging follows the same
        /// rules, and exceptions are swallowed silently.
        /// </summary>
        private void SearchAndBindText(uint searchOffset)
        {
            try
            {
                if (txtSearch.Text != string.Empty)
                {

                    // UKPMC alone: only its link is shown and the tab is recorded for later
                    // paging.
                    if (chkSearchSources.Items[1].Selected == true && chkSearchSources.Items[0].Selected == false)
                    {
                        SearchAndBindUKPMCText(searchOffset);
                        lnkUKPMCSearch.Visible = true;
                        lnkBingSearch.Visible = false;
                        grdUKPMCSearch.Visible = true;
                        grdBingSearch.Visible = false;
                        lnkUKPMCSearch.Text = "UKPMC Search ";
                        lnkBingSearch.Text = "";
                        lnkUKPMCSearch.Attributes.Add("style", "font-weight:bold;");
                        this.ViewState["CurrentSearch"] = "UKPMC";
                    }
                    else if (chkSearchSources.Items[0].Selected == true && chkSearchSources.Items[1].Selected == false)
                    {
                        // Bing alone: the UKPMC link is hidden and emptied.
                        SearchAndBindBingText(searchOffset);
                        lnkUKPMCSearch.Visible = false;
                        lnkBingSearch.Visible = true;
                        grdUKPMCSearch.Visible = false;
                        grdBingSearch.Visible = true;
                        lnkUKPMCSearch.Text = "";
                        lnkBingSearch.Text = "Bing Search";
                        lnkUKPMCSearch.Attributes.Add("style", "font-weight:bold;");
                        this.ViewState["CurrentSearch"] = "bing";
                    }
                    else if (chkSearchSources.Items[0].Selected == true && chkSearchSources.Items[1].Selected == true)
                    {
                        lnkUKPMCSearch.Visible = true;
                        lnkBingSearch.Visible = true;
                        lnkUKPMCSearch.Text = "UKPMC Search ";
                        lnkBingSearch.Text = "Bing Search";

                        // When both sources are on, the first search after page load uses "bing",
                        // the default set in Page_Load.
                        if (this.ViewState["CurrentSearch"].ToString() == "bing")
                        {
                            SearchAndBindBingText(searchOffset);
                            grdBingSearch.Visible = true;
                            grdUKPMCSearch.Visible = false;
                            lnkUKPMCSearch.Attributes.Add("style", "font-weight:normal;");
                            lnkBingSearch.Attributes.Add("style", "font-weight:bold;");
                        }
                        else
                        {
                            SearchAndBindUKPMCText(searchOffset);
                            grdBingSearch.Visible = false;
                            grdUKPMCSearch.Visible = true;
                            lnkUKPMCSearch.Attributes.Add("style", "font-weight:bold;");
                            lnkBingSearch.Attributes.Add("style", "font-weight:normal;");
                        }
                    }
                    else
                    {
                        // ResetValues has already cleared the labels, but the grids keep whatever
                        // they held before.
                        MessageBox("Please check at least one Information Source.");
                    }
                }
                else
                {
                    MessageBox("Please enter text for search.");

                }
            }
            catch
            { }

        }

        /// <summary>
        /// Asks the Bing service for one page of Web results, 10 rows starting at searchOffset. It
        /// copies them into a DataTable with Title, Description, Url and DateTime columns for the
        /// grid, then sets the page label and the buttons. Any exception is swallowed, which leaves
        /// the controls as they were rendered on the previous request.
        /// </summary>
        private void SearchAndBindBingText(uint searchOffset)
        {
            try
            {
                // Kept equal to Web.Count below; the page label, EnableDisableButtons and the
                // Prev/Next handlers all step by this value.
                this.ViewState["itemsperpage"] = 10;

                divmessage.InnerHtml = "";

                BingService binServ = new BingService();

                SearchRequest searchRequest = new SearchRequest();
                searchRequest.AppId = "YOUR_BING_APP_ID";

                //Set the Source {type}. You can set more than one.   
                searchRequest.Sources = new SourceType[] { SourceType.Web };
                // Set the query string parameter.
                searchRequest.Query = txtSearch.Text;

                searchRequest.Web = new WebRequest();
                // Set the number of web results to return.
                searchRequest.Web.Count = 10;
                // The request object uses the XmlSerializer "Specified" pattern, so Count and
                // Offset are sent only when their flags are true.
                searchRequest.Web.CountSpecified = true;
                // Set the result offset.
                searchRequest.Web.Offset = searchOffset;
                searchRequest.Web.OffsetSpecified = true;

                SearchResponse searchResponse = binServ.Search(searchRequest);

                DataTable dt = new DataTable();
                dt.Columns.Add("Title", typeof(string));
                dt.Columns.Add("Description", typeof(string));
                dt.Columns.Add("Url", typeof(string));
                dt.Columns.Add("DateTime", typeof(string));


                // Rows are bound only when the response has a Web section with hits; otherwise the
                // no-results branch below clears the grid.
                if (searchResponse.Web != null && searchResponse.Web.Total != 0)
                {
                    foreach (WebResult item in searchResponse.Web.Results)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Title"] = item.Title;
                        dr["Description"] = item.Description;
                        dr["Url"] = item.Url;
                        dr["DateTime"] = item.DateTime.ToString();

                        dt.Rows.Add(dr);
                    }

                    // Bind results for "Web" results 
                    DataSet ds = new DataSet();
                    ds.Tables.Add(dt);

                    // Paging controls and the bookmark link appear only when this page has rows;
                    // EnableDisableButtons decides separately whether each arrow is enabled.
                    btnPrev.Visible = dt.Rows.Count>0;
                    btnNext.Visible = dt.Rows.Count>0;
                    lblPageText.Visible = dt.Rows.Count>0;
                    lnkSaveBookmarks.Visible = dt.Rows.Count > 0;

                    grdBingSearch.DataSource = ds;
                    lnkBingSearch.Visible = true;
                    lnkUKPMCSearch.Text = "UKPMC Search ";
                    lnkBingSearch.Text = "Bing Search";
                    grdBingSearch.Visible = true;
                    lnkBingSearch.Attributes.Add("style", "font-weight:bold;");
                    grdBingSearch.DataBind();
                }
                // A missing Web section counts as zero hits, which leads to the no-results branch.
                total = searchResponse.Web != null ? searchResponse.Web.Total : 0;
                this.ViewState["total"] = total;

                if (total != 0)
                {

                    // Worked example with 10 per page and 57 hits: offset 20 gives 30 < 57, so
                    // "21-30 of 57"; offset 50 gives 60 >= 57, so the last page reads "51-57 of
                    // 57".
                    if (offset + Convert.ToUInt32(this.ViewState["itemsperpage"]) < total)
                    {
                        lblPageText.Text = (offset + 1) + "-" + (offset + Convert.ToUInt32(this.ViewState["itemsperpage"])) + " of " + total;
                    }
                    else
                    {
                        lblPageText.Text = (offset + 1) + "-" + (total) + " of " + total;
                    }


                    EnableDisableButtons(searchOffset, total);
                    // Saving is enabled again after each search with hits; btnSaveQuery_Click
                    // disables it while the save form is open.
                    btnSaveQuery.ImageUrl = "~/_layouts/SearchLiterature/Save-Query.png";
                    btnSaveQuery.Enabled = true;


                }
                else
                {
                    // The search text is HTML-encoded because the label renders its text as
                    // markup.
                    lblResults.Text = "We didn't find any results for " + HttpUtility.HtmlEncode(txtSearch.Text);
                    lblPageText.Text = string.Empty;
                    btnNext.Enabled = false;
                    btnPrev.Enabled = false;
                    grdBingSearch.DataSource = null;
                    grdBingSearch.DataBind();
                }
                
            }
            catch
            { }

        }

        /// <summary>
        /// Loads one page of the UKPMC RSS feed for the search text. The page is chosen by the
        /// 1-based ViewState["ukpmcpage"], not by the offset, which feeds only the label and the
        /// buttons. It reads totalResults and itemsPerPage from the channel, and title, link,
        /// description and an optional author from each item, into a DataTable with Title,
        /// Description, Link and Author columns. Any failure (network, parse, a missing required
        /// element or a missing ukpmcpage) ends in the catch, which shows the no-results state.
        /// </summary>
        private void SearchAndBindUKPMCText(uint searchOffset)
        {
            try
            {

                // The search text is URL-encoded. ViewState["ukpmcpage"] must already be set,
                // normally by ResetValues, or ToString throws.
                XDocument xdoc = XDocument.Load("http://ukpmc.ac.uk/search/?page=" + this.ViewState["ukpmcpage"].ToString() + "&query=" + HttpUtility.UrlEncode(txtSearch.Text) + "&opensearch=1&mode=rss");
                // The totalResults and itemsPerPage elements are in the namespace bound to the
                // "opensearch" prefix on the root, while channel and item are looked up with no
                // namespace.
                XNamespace opensearchSpace = xdoc.Root.GetNamespaceOfPrefix("opensearch");
                XNamespace dcSpace = xdoc.Root.GetDefaultNamespace();
                uint tot = 0;


                var channels = xdoc.Descendants("channel").Select(item => new Feeds()
                {
                    totalrecords = Convert.ToUInt32(item.Element(opensearchSpace + "totalResults").Value),
                    itemsperpage = Convert.ToUInt32(item.Element(opensearchSpace + "itemsPerPage").Value)
                });

                List<Feeds> feeds = channels.ToList();

                // If the feed has several channels, the last one wins. Its itemsPerPage replaces
                // the 10 set by ResetValues, so Prev/Next step the offset by the feed's own page
                // size while moving ukpmcpage by one. For example, 25 per page on page 3 gives
                // offset 50 and a label of "51-75 of n".
                foreach (Feeds item in feeds)
                {
                    tot = item.totalrecords;
                    
                    this.ViewState["itemsperpage"] = item.itemsperpage;

                }
                // Value on a missing title, link or description throws when ToList runs, which
                // leads to the catch. A missing author becomes an empty string.
                var articles = xdoc.Descendants("item").Select(item => new Feeds()
                {

                    title = item.Element("title").Value,
                    link = item.Element("link").Value,
                    description = item.Element("description").Value,
                    author = (item.Element("author") != null?item.Element("author").Value:string.Empty)
                });

                List<Feeds> articleFeeds = articles.ToList();

                DataTable dt = new DataTable();
                dt.Columns.Add("Title", typeof(string));
                dt.Columns.Add("Description", typeof(string));
                dt.Columns.Add("Link", typeof(string));
                dt.Columns.Add("Author", typeof(string));


                foreach (Feeds item in articleFeeds)
                {
                    DataRow dr = dt.NewRow();
                    dr["Title"] = item.title;
                    // Surrounding whitespace in the feed's description text is trimmed.
                    dr["Description"] = item.description.Trim();
                    dr["Link"] = item.link;
                    dr["Author"] = item.author;

                    dt.Rows.Add(dr);
                }

                // Bind results for "UKPMC Search" results 
                DataSet ds = new DataSet();
                ds.Tables.Add(dt);

                // Unlike the Bing path, the grid is bound even when the page has no rows.
                grdUKPMCSearch.DataSource = ds;
                grdUKPMCSearch.DataBind();

                btnPrev.Visible = dt.Rows.Count>0;
                btnNext.Visible = dt.Rows.Count>0;
                lblPageText.Visible = dt.Rows.Count>0;
                lnkSaveBookmarks.Visible = dt.Rows.Count > 0;
               
                // Makes the UKPMC tab the active one, whichever caller asked.
                grdBingSearch.Visible = false;
                grdUKPMCSearch.Visible = true;
                lnkUKPMCSearch.Attributes.Add("style", "font-weight:bold;");
                lnkBingSearch.Attributes.Add("style", "font-weight:normal;");

                total = tot;
                this.ViewState["total"] = total;

                if (total != 0)
                {
                    if (offset + Convert.ToUInt32(this.ViewState["itemsperpage"]) < total)
                    {
                        lblPageText.Text = (offset + 1) + "-" + (offset + Convert.ToUInt32(this.ViewState["itemsperpage"])) + " of " + total;
                    }
                    else
                    {
                        lblPageText.Text = (offset + 1) + "-" + (total) + " of " + total;
                    }


                    // Enables or disables the arrows for this page; the paging guard below uses
                    // the itemsperpage value just read from the feed.
                    EnableDisableButtons(searchOffset, total);
                    btnSaveQuery.ImageUrl = "~/_layouts/SearchLiterature/Save-Query.png";
                    btnSaveQuery.Enabled = true;

                }
                else
                {
                    lblResults.Text = "We didn't find any results for " + HttpUtility.HtmlEncode(txtSearch.Text);
                    lblPageText.Text = string.Empty;
                    btnNext.Enabled = false;
                    btnPrev.Enabled = false;
                    grdUKPMCSearch.DataSource = null;
                    grdUKPMCSearch.DataBind();
                }
            }
            catch 
            {
                lblResults.Text = "We didn't find any results for " + HttpUtility.HtmlEncode(txtSearch.Text);
                lblPageText.Text = string.Empty;
                btnNext.Enabled = false;
                btnPrev.Enabled = false;
                grdUKPMCSearch.DataSource = null;
                grdUKPMCSearch.DataBind();
            }
        }

        /// <summary>
        /// Sets the Prev/Next enabled state and images from the current offset field and the total;
        /// the searchOffset argument is not read, and every caller passes the same value as the
        /// field. Worked example with 10 per page: a total of 8 fits on one page, so both are off;
        /// offset 50 with total 57 turns Next off and Prev on; offset 0 with total 57 turns Next on
        /// and Prev off; offset 20 turns both on.
        /// </summary>
        private void EnableDisableButtons(uint searchOffset, uint total)
        {
            try
            {
                // First case: every hit fits on a single page.
                if (total >= 0 && total <= Convert.ToUInt32(this.ViewState["itemsperpage"]))
                {
                    btnNext.Enabled = false;
                    btnPrev.Enabled = false;
                    btnNext.ImageUrl = "~/_layouts/SearchLiterature/next-disable.png";
                    btnPrev.ImageUrl = "~/_layouts/SearchLiterature/prev-disable.png";
                }
                else if (offset + Convert.ToUInt32(this.ViewState["itemsperpage"]) >= total)
                {
                    btnNext.Enabled = false;
                    btnPrev.Enabled = true;
                    btnNext.ImageUrl = "~/_layouts/SearchLiterature/next-disable.png";
                    btnPrev.ImageUrl = "~/_layouts/SearchLiterature/prev.png";
                }
                else if (offset + Convert.ToUInt32(this.ViewState["itemsperpage"]) < total && offset == 0)
                {
                    btnNext.Enabled = true;
                    btnPrev.Enabled = false;
                    btnNext.ImageUrl = "~/_layouts/SearchLiterature/next.png";
                    btnPrev.ImageUrl = "~/_layouts/SearchLiterature/prev-disable.png";
                }
                else if (offset + Convert.ToUInt32(this.ViewState["itemsperpage"]) < total && offset != 0)
                {
                    btnNext.Enabled = true;
                    btnPrev.Enabled = true;
                    btnNext.ImageUrl = "~/_layouts/SearchLiterature/next.png";
                    btnPrev.ImageUrl = "~/_layouts/SearchLiterature/prev.png";
                }

            }
            catch
            { }
        }
        /// <summary>
        /// Steps back one page. It reloads offset from ViewState, subtracts itemsperpage, lowers
        /// ukpmcpage by one and reruns SearchAndBindText, so the checkbox and tab rules apply
        /// again. EnableDisableButtons keeps this button disabled on the first page.
        /// </summary>
        protected void btnPrev_Click(object sender, EventArgs e)
        {
            try
            {

                // Null when no search has stored an offset yet; paging then starts from 0.
                if (this.ViewState["offset"] == null)
                    offset = 0;
                else
                    offset = Convert.ToUInt32(this.ViewState["offset"].ToString());

                if (offset >= 0)
                {
                    offset -= Convert.ToUInt32(this.ViewState["itemsperpage"]);

                    // For UKPMC
                    this.ViewState["ukpmcpage"] = Convert.ToUInt32(this.ViewState["ukpmcpage"].ToString()) - 1;
                    SearchAndBindText(offset);
                }
                // Stored after the search so that the next click continues from this page.
                this.ViewState["offset"] = offset;
            }
            catch
            { }

        }

        /// <summary>
        /// Steps forward one page, the mirror of btnPrev_Click. For example, offset 10 with 10 per
        /// page becomes 20, and ukpmcpage goes from 2 to 3.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                // If no search has run yet, ViewState["total"] is absent, ToString throws, and the
                // handler ends in the empty catch without searching.
                total = Convert.ToUInt32(this.ViewState["total"].ToString());

                if (this.ViewState["offset"] == null)
                    offset = 0;
                else
                    offset = Convert.ToUInt32(this.ViewState["offset"].ToString());

                if (offset <= total)
                {
                    offset += Convert.ToUInt32(this.ViewState["itemsperpage"]);

                    // For UKPMC
                    this.ViewState["ukpmcpage"] = Convert.ToUInt32(this.ViewState["ukpmcpage"].ToString()) + 1;
                    SearchAndBindText(offset);
                }


                this.ViewState["offset"] = offset;
            }
            catch
            { }

        }

        
        /// <summary>
        /// Makes sure a "Bookmarks" list exists through SELinks.SharepointManager. It then opens
        /// its own SPSite and SPWeb, disposed by the using blocks, and adds the URL, Description
        /// and Search Text fields plus a newest-first default view. Any failure only sets the
        /// privileges message in lblResults.
        /// </summary>
        private void AddBookmarksList()
        {
            try
            {
                bool listExists = SELinks.SharepointManager.ListExists(SPContext.Current.Web, "Bookmarks");
                if (!listExists)
                {
                    SELinks.SharepointManager.CreateNewList("Bookmarks", "Bookmarks List", SPListTemplateType.GenericList);
                }

                using (SPSite site = new SPSite(SPContext.Current.Web.Url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        // Lets this request write to the site even though it is a GET, where
                        // SharePoint would otherwise reject updates that lack a form digest.
                        web.AllowUnsafeUpdates = true;
                        SPList list = web.Lists["Bookmarks"];
                        list.OnQuickLaunch = true;
                        bool fieldFound = list.Fields.ContainsField("URL");
                        // The presence of the "URL" field marks the list as already set up, so
                        // fields are added only once; the third argument makes each one required.
                        if (list != null && !fieldFound)
                        {
                            list.Fields.Add("URL", SPFieldType.Text, true);
                            list.Fields.Add("Description", SPFieldType.Note, true);
                            list.Fields.Add("Search Text", SPFieldType.Text, true);
                            list.Update();

                            SPView view = list.DefaultView;
                            view.ViewFields.Add("URL");
                            view.ViewFields.Add("Search Text");
                            view.ViewFields.Add("Created By");
                            // This CAML order sorts items by Created, descending, so the newest
                            // bookmarks show first.
                            view.Query = "<OrderBy><FieldRef Name='Created' Ascending='FALSE' /></OrderBy>";
                            view.Update();
                        }
                    }
                }
            }
            catch
            {
                lblResults.Text = "You don't have sufficient priviledges to manage list";
            }
        }

        /// <summary>
        /// Same pattern as AddBookmarksList, for the "Saved Queries" list. It adds a text "Query
        /// Description" field and a URL-type "URL" field, which btnSave_Click fills with the replay
        /// link.
        /// </summary>
        private void AddSavedQueryList()
        {
            try
            {
                bool listExists = SELinks.SharepointManager.ListExists(SPContext.Current.Web, "Saved Queries");
                if (!listExists)
                {
                    SELinks.SharepointManager.CreateNewList("Saved Queries", "Saved List", SPListTemplateType.GenericList);
                }

                using (SPSite site = new SPSite(SPContext.Current.Web.Url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        web.AllowUnsafeUpdates = true;
                        SPList list = web.Lists["Saved Queries"];
                        list.OnQuickLaunch = true;
                        bool fieldFound = list.Fields.ContainsField("URL");
                        if (list != null && !fieldFound)
                        {
                            list.Fields.Add("Query Description", SPFieldType.Text, true);
                            list.Fields.Add("URL", SPFieldType.URL, true);
                            list.Update();

                            SPView view = list.DefaultView;
                            view.ViewFields.Add("Query Description");
                            view.ViewFields.Add("URL");
                            view.ViewFields.Add("Created By");
                            view.Query = "<OrderBy><FieldRef Name='Created' Ascending='FALSE' /></OrderBy>";
                            view.Update();
                        }
                    }
                }
            }
            catch
            {
                lblResults.Text = "You don't have sufficient priviledges to manage list";
            }
        }

        /// <summary>
        /// Opens the save form in view 1. The query box is prefilled from the current search text
        /// and the description is cleared. The Save Query button stays disabled until btnSave_Click
        /// or btnCancel_Click restores it.
        /// </summary>
        protected void btnSaveQuery_Click(object sender, EventArgs e)
        {
            mvwStudyPlanning.ActiveViewIndex = 1;
            pnlQueryDesc.Visible = true;
            btnSaveQuery.ImageUrl = "~/_layouts/SearchLiterature/Save-Query-disable.png";
            btnSaveQuery.Enabled = false;
            txtQuery.Text = txtSearch.Text;
            txtQueryDesc.Text = string.Empty;
        }

        /// <summary>
        /// Builds a replay link from the page address without its query string plus key1 to key4,
        /// the keys Page_Load reads on first load. It then adds an item to "Saved Queries". For
        /// example, a Bing-tab search for heart failure with both sources checked saves
        /// "?key1=heart+failure&amp;key2=bing&amp;key3=true&amp;key4=true", since UrlEncode turns a
        /// space into '+'.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            string pageUrl;
            try
            {
                // Split always returns at least one element, so element 0 is the text before the
                // first '?', or the whole URL when there is none.
                string[] urlParts = Request.Url.ToString().Split('?');

                pageUrl = urlParts[0];
                if(pageUrl == null)
                {
                    pageUrl = Request.Url.ToString();
                }
            }
            catch(Exception)
            {
                pageUrl = Request.Url.ToString();
            }
            string key3, key4;
           
            string txt = txtSearch.Text;
            txt = HttpUtility.UrlEncode(txt);
            if (chkSearchSources.Items[0].Selected == true)
                key3 = "&key3=true";
            else
                key3 = "&key3=false";

            if (chkSearchSources.Items[1].Selected == true)
                key4 = "&key4=true";
            else
                key4 = "&key4=false";

            // key2 records the current tab ("bing" or "UKPMC"), and key3/key4 record the two
            // source checkboxes in the same order Page_Load reads them.
            string url_for_save = pageUrl + "?key1=" + txt + "&key2=" + ViewState["CurrentSearch"].ToString() + key3 + key4;

            // The context's SPSite belongs to SharePoint and is not disposed here; the SPWeb from
            // OpenWeb is created by this call and is disposed after the update.
            SPSite site = SPContext.Current.Site;
            SPWeb web = site.OpenWeb();
            web.AllowUnsafeUpdates = true;
            SPList list = web.Lists["Saved Queries"];
            SPListItem listItem = list.Items.Add();

            // Title stores the raw search text; the URL stores its encoded copy.
            listItem["Title"] = txtSearch.Text;
            listItem["Query Description"] = txtQueryDesc.Text;
            listItem["URL"] = url_for_save;
         
            listItem.Update();
            web.Dispose();

            lblResults.Text = "Your query has been saved successfully.";

            MessageBox("Your query has been saved successfully.");
            
            pnlQueryDesc.Visible = false;
            btnSaveQuery.ImageUrl = "~/_layouts/SearchLiterature/Save-Query.png";
            btnSaveQuery.Enabled = true;
            mvwStudyPlanning.ActiveViewIndex = 0;
        }

       
        /// <summary>
        /// Closes the save form without writing anything, restores the Save Query button and
        /// returns to the results view.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            pnlQueryDesc.Visible = false;
            btnSaveQuery.ImageUrl = "~/_layouts/SearchLiterature/Save-Query.png";
            btnSaveQuery.Enabled = true;
            mvwStudyPlanning.ActiveViewIndex = 0;

        }

        /// <summary>
        /// Walks the rows of the grid for the current tab. For each row whose chkSearch box is
        /// checked, it reads the lblTitle, lblURL and lblDescription labels from the row template
        /// and adds a "Bookmarks" item tagged with the search text. It opens and disposes a
        /// separate SPWeb for each selected row. Any exception, including a template that lacks one
        /// of these controls, shows the privileges message, and rows saved before the failure stay
        /// saved.
        /// </summary>
        protected void lnkSaveBookmarks_Click(object sender, EventArgs e)
        {
            try
            {
                string title, url, description;
                bool selected = false;

                int rowCount = 0;
                // Only the exact value "UKPMC" picks the UKPMC grid; anything else reads the Bing
                // grid.
                if (this.ViewState["CurrentSearch"].ToString() == "UKPMC")
                    rowCount = grdUKPMCSearch.Rows.Count;
                else
                    rowCount = grdBingSearch.Rows.Count;


                for (int i = 0; i < rowCount; i++)
                {
                    GridViewRow gvr;
                    if (this.ViewState["CurrentSearch"].ToString() == "UKPMC")
                        gvr = grdUKPMCSearch.Rows[i];
                    else
                       gvr = grdBingSearch.Rows[i];

                    bool chkSearch = ((CheckBox)gvr.FindControl("chkSearch")).Checked;

                    if (chkSearch)
                    {
                        selected = true;
                        title = ((Label)gvr.FindControl("lblTitle")).Text;
                        url = ((Label)gvr.FindControl("lblURL")).Text;
                        description = ((Label)gvr.FindControl("lblDescription")).Text;

                        SPSite site = SPContext.Current.Site;
                        SPWeb web = site.OpenWeb();
                        web.AllowUnsafeUpdates = true;
                        SPList list = web.Lists["Bookmarks"];
                        SPListItem listItem = list.Items.Add();

                        listItem["Title"] = title;
                        listItem["URL"] = url;
                        listItem["Description"] = description;
                        listItem["Search Text"] = txtSearch.Text;
                        listItem.Update();
                        web.Dispose();
                    }
                }

                // "selected" records whether at least one row was checked, even if saving it later
                // failed.
                if (!selected)
                {
                    lblResults.Text = "Please select a record.";
                    MessageBox("Please select a record.");
                }
                else
                {
                    lblResults.Text = "Selected records have been bookmarked successfully. ";
                    MessageBox("Selected records have been bookmarked successfully. ");
                }


            }
            catch
            {
                lblResults.Text = "You don't have sufficient privileges to add to the Bookmarks List.";
                 MessageBox("You don't have sufficient privileges to add to the Bookmarks List.");
            }
        }

        /// <summary>
        /// Restores first-page state before a fresh search: offset 0, total 0, 10 per page, and
        /// UKPMC page 1. The UKPMC search later replaces itemsperpage with the feed's own page
        /// size.
        /// </summary>
        protected void ResetValues()
        {
            lblResults.Text = string.Empty;
            lblPageText.Text = string.Empty;
            offset = 0;
            this.ViewState["offset"] = 0;
            this.ViewState["total"] = 0;
            this.ViewState["itemsperpage"] = 10;
            this.ViewState["ukpmcpage"] = 1;
        }
    }
}
