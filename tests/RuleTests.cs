/*
 * Checks the layers under the forms directly, with no window: the application directory, the list
 * file's format, time stamps, the parse of the get answer and the way a Local page leaves the
 * model.
 */
using System;
using System.Collections;
using System.IO;
using LolaLaterList.Ril;
using LolaLaterList.Sys;
using Xunit;
using static LolaLaterList.Tests.Harness;

namespace LolaLaterList.Tests
{
	/// <summary>The rules the jobs rest on, below the forms.</summary>
	public class RuleTests
	{
		[Fact]
		public void appDirectoryIsLocalPath()
		{
			// AppDir must be a plain file system path, not a file: URI, and must hold the
			// executable.
			Assert.False(AppDir.StartsWith("file:"));
			Assert.True(File.Exists(Path.Combine(AppDir, "LolaLaterList.exe")));
		}

		[Fact]
		public void listFileKeepsSeparatorsAndReadsShortLines()
		{
			// The url and title both contain |, so the list file must store them in a form its
			// split cannot break.
			writeList(page("1", "http://a.example/?q=a|b", "A|B", 10));
			// A hand-written line of only five fields, with url and title in the file's own
			// encoding. The fields it lacks must take the defaults asserted below.
			File.AppendAllText(ListFile, "2|aHR0cDovL2IuZXhhbXBsZS8=|Qg==|20|True\n");
			LolaLaterListModel model = new LolaLaterListModel();
			LLLFile.loadModel(model);
			RilPage first = (RilPage)model.UnreadPages[0];
			RilPage shortLine = (RilPage)model.ReadPages[0];
			Assert.Equal("http://a.example/?q=a|b", first.PageUrl);
			Assert.Equal("A|B", first.Title);
			Assert.Equal("http://b.example/", shortLine.PageUrl);
			Assert.Equal(DownloadStatus.NotDownloaded, shortLine.DownloadStatus);
			Assert.Equal(PageSource.Ril, shortLine.Source);
			Assert.Equal("", shortLine.Tags);
			File.Delete(ListFile);
		}

		[Fact]
		public void timeStampsAreUnixSeconds()
		{
			DateTime utc = new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc);
			// Stamps are seconds since the Unix epoch, taken from and given back as local time.
			Assert.Equal(1700000000, TimeStamp.DateTime2TimeStamp(utc.ToLocalTime()));
			Assert.Equal(utc, TimeStamp.TimeStamp2DateTime(1700000000).ToUniversalTime());
		}

		[Fact]
		public void getAnswerGivesPagesAndSince()
		{
			GetRequest request = new GetRequest("u", "p", "");
			ArrayList pages = (ArrayList)request.processRilResponse("{\"status\":1,\"since\":1234,\"list\":{\"9\":" +
				"{\"item_id\":\"9\",\"url\":\"http://a.example/\",\"title\":\"A\",\"time_updated\":\"77\",\"tags\":\"x,y\",\"state\":\"1\"}}}");
			RilPage page = (RilPage)pages[0];
			Assert.Equal(new[] { "9", "http://a.example/", "A", "x,y" }, new[] { page.Id, page.PageUrl, page.Title, page.Tags });
			Assert.Equal(77, page.Updated);
			Assert.True(page.Read);
			Assert.Equal("1234", request.getSince());
			// An empty since sends no since parameter at all.
			Assert.DoesNotContain(request.getRequestParams().ToArray(), p => p.ToString().StartsWith("since="));
			// An empty list arrives as the JSON array [] and still gives an empty result.
			Assert.Empty((ArrayList)new GetRequest("u", "p", "5").processRilResponse("{\"status\":1,\"since\":5,\"list\":[]}"));
		}

		[Fact]
		public void localPageComingBackReadLeavesModel()
		{
			LolaLaterListModel model = new LolaLaterListModel();
			model.createAddLocalPage("http://a.example/", "A");
			RilPage local = model.getLocalPage("http://a.example/");
			RilPage read = page("9", "http://a.example/", "A", 5, true);
			// A Local page that the server returns as read leaves every list and can no longer be
			// found by its url.
			model.applyRilPage(local, read);
			Assert.Empty(model.UnreadPages);
			Assert.Empty(model.ReadPages);
			Assert.Empty(model.AllPages);
			Assert.Null(model.getLocalPage("http://a.example/"));
		}
	}
}
