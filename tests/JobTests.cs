/*
 * Integration tests that start the whole application with the start script, wait until it answers
 * on port 8080, and then drive each sample page over HTTP. The Program fixture is built once for
 * JobTests and shared by all its tests, so they use one running server and one data set. Rows that
 * one test edits or deletes stay that way for the tests that run after it. WebForms pages are
 * posted back by replaying their hidden fields, and results are compared through the text of table
 * cells and labels.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

// Starts the program as the README does (./start) and drives each job over HTTP.
public class Program : IDisposable
{
    readonly Process start;
    public readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:8080/"), Timeout = TimeSpan.FromMinutes(3) };

    public Program()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "start"))) root = Path.GetDirectoryName(root)!;
        start = Process.Start(new ProcessStartInfo("bash", "start") { WorkingDirectory = root })!;
        // Polls once a second for up to five minutes, and gives up early if the script has exited,
        // because then nothing will ever answer.
        for (var until = DateTime.Now.AddMinutes(5); !Answers(); Thread.Sleep(1000))
            if (DateTime.Now > until || start.HasExited) throw new Exception("./start did not serve http://127.0.0.1:8080/");
    }

    bool Answers()
    {
        // Any success status counts as ready. A refused connection surfaces from .Result as an
        // AggregateException and means the server is not up yet.
        try { return Http.GetAsync("").Result.IsSuccessStatusCode; }
        catch (AggregateException) { return false; }
    }

    /// <summary>
    /// Kills the whole process tree, so the children the script started stop as well.
    /// </summary>
    public void Dispose() => start.Kill(true);
}

public class JobTests : IClassFixture<Program>
{
    readonly HttpClient http;
    public JobTests(Program program) => http = program.Http;

    /// <summary>
    /// Blocks on the request. Read throws on any non-success status, which fails the calling test.
    /// </summary>
    string Get(string url) => Read(http.GetAsync(url).Result);

    string Post(string url, params (string, string)[] fields) =>
        Read(http.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Item1, f.Item2)))).Result);

    static string Read(HttpResponseMessage response) => response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;

    // A form post: the page's hidden fields (view state, event validation, anti-forgery token) and the given fields.
    string PostBack(string url, string page, params (string, string)[] fields) => Post(url,
        Regex.Matches(page, "name=\"(__\\w+)\"[^>]*value=\"([^\"]*)\"").Select(m => (m.Groups[1].Value, m.Groups[2].Value)).DistinctBy(h => h.Item1)
            .Where(h => !fields.Any(f => f.Item1 == h.Item1)).Concat(fields).ToArray());

    // The texts of a page's table cells and labels, in order.
    static string Cells(string page) => string.Join(" ", Regex.Matches(page, "<(?:td|span)[^>]*>([^<]+)</").Select(m => m.Groups[1].Value.Trim()));

    [Fact]
    public void ListsEmployeesWithCheckBoxes()
    {
        string page = Get("");
        Assert.Contains("Ravi Chennai Sara Pune 9898989898", Cells(page));
        Assert.Contains("<input type=\"checkbox\" name=\"ids\" value=\"4\" />", page);
    }

    [Fact]
    public void DeletesTheCheckedEmployeesOnly()
    {
        // Sends a GET to the delete action first and ignores its response. Only the page contents
        // checked afterwards decide the test.
        http.GetAsync("Home/Delete?ids=3").Wait();
        string page = Get("");
        // Repeating the ids field sends both values under one name, as two checked boxes do.
        Assert.Equal("Ravi Chennai Sara Pune 9898989898", Cells(PostBack("Home/Delete", page, ("ids", "1"), ("ids", "2"))));
        // A second post from the same page with no box checked must leave the list unchanged.
        Assert.Equal("Ravi Chennai Sara Pune 9898989898", Cells(PostBack("Home/Delete", page)));
    }

    [Fact]
    public void ManagersAndTheirTeams()
    {
        string url = "002_DropDownGridView/src/Default.aspx", page = Get(url);
        // The placeholder comes first, then the managers in order.
        Assert.Equal(new[] { "-- Select Manager --", "Anil", "Bina", "Chetan" }, Regex.Matches(page, "<option[^>]*>([^<]+)<").Select(m => m.Groups[1].Value));
        string Pick(string page, string manager) => PostBack(url, page, ("__EVENTTARGET", "ddlManager"), ("ddlManager", manager));
        string team = Pick(page, "2");
        Assert.Equal("6 Farhan 2 7 Gita 2 8 Hari 2", Cells(team));
        // Manager 3's team is empty, so the page must show no cell or label text at all.
        Assert.Equal("", Cells(Pick(team, "3")));
        // Choosing the placeholder keeps the previous team on screen rather than clearing it.
        Assert.Equal(Cells(team), Cells(Pick(team, "-- Select Manager --")));
    }

    [Fact]
    public void PageSumAndOverallTotal()
    {
        string url = "003_Gridviewsum/src/WebForm1.aspx", page = Get(url);
        Assert.Equal("Pen 2.50 Pencil 1.25 Notebook 4.00 &nbsp; 7.75 11.60 1", Cells(page));
        // Page$2 is the argument a GridView pager link posts. The page sum changes from 7.75 (2.50
        // + 1.25 + 4.00) to 3.85 (0.75 + 3.10), while the overall total stays 11.60 on both pages.
        Assert.Equal("Eraser 0.75 Ruler 3.10 &nbsp; 3.85 11.60 2", Cells(PostBack(url, page, ("__EVENTTARGET", "GridItem"), ("__EVENTARGUMENT", "Page$2"))));
    }

    [Fact]
    public void IndexListsEmployeesWithLinks()
    {
        string page = Get("Employee/Index");
        Assert.Contains("Meera Bhopal", Cells(page));
        foreach (string link in new[] { "Create", "Edit/3", "Details/3", "Delete/3" }) Assert.Contains($"=\"/Employee/{link}\"", page);
    }

    [Fact]
    public void CreatesAnEmployeeButNotWithAnEmptyName()
    {
        // An empty name must come back with the validation message, and no row may be saved.
        Assert.Contains("The Name field is required.", Post("Employee/Create", ("Name", ""), ("City", "Agra")));
        Assert.DoesNotContain("Agra", Cells(Get("Employee/Index")));
        Assert.Contains("Zoya Agra", Cells(Post("Employee/Create", ("Name", "Zoya"), ("City", "Agra"))));
    }

    [Fact]
    public void EditsAnEmployee()
    {
        Assert.Contains("value=\"Vikram\"", Get("Employee/Edit/2"));
        // A successful edit answers with the index page, which must show the new name and city.
        Assert.Contains("Vikas Ajmer", Cells(Post("Employee/Edit/2", ("EmployeeID", "2"), ("Name", "Vikas"), ("City", "Ajmer"))));
    }

    [Fact]
    public void ShowsDetails()
    {
        Assert.Matches("EmployeeID</div>\\s*<div[^>]*>3</div>[\\s\\S]*Meera[\\s\\S]*Bhopal", Get("Employee/Details/3"));
    }

    [Fact]
    public void DeletesThatEmployeeOnly()
    {
        // A GET of the delete page must only show it. Asha is still listed afterwards, and only
        // the posted form removes her.
        http.GetAsync("Employee/Delete/1").Wait();
        string page = Get("Employee/Index");
        Assert.Contains("Asha", Cells(page));
        string index = Cells(PostBack("Employee/Delete/1", page));
        Assert.DoesNotContain("Asha", index);
        Assert.Contains("Meera Bhopal", index);
    }

    [Fact]
    public void StatesWithTheirCities()
    {
        // The tree writes each node's text in an element whose id ends with the node's index path,
        // for example 1_2 for the third child of the second root.
        var nodes = Regex.Matches(Get("005_TreeView/src/TreeView.aspx"), "id=\"tview_([\\d_]+)_txt\"[^>]*>([^<]+)<").Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value);
        Assert.Equal("0:Gujarat 0_0:Ahmedabad 0_1:Surat 1:Maharashtra 1_0:Mumbai 1_1:Pune 1_2:Nagpur 2:Goa", string.Join(" ", nodes));
    }
}
