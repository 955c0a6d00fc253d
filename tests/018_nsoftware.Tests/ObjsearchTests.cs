using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class ObjsearchTests {
		[Fact]
		public void SearchesVendorsByName() {
			string company = "search-" + Guid.NewGuid().ToString("N") + ".qbw";
			string connection = "CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"";
			foreach (string name in new[] { "Acme Supplies", "Bolt Hardware" }) {
				App.Transactions.Vendor vendor = new App.Transactions.Vendor(new Sink(), new object());
				vendor.SetConnectionString(connection);
				vendor.SetVendorName(name);
				vendor.SendAdd();
			}
			// The engine the Objsearch component creates, with its criteria set through SearchCriteria.
			ObjSearchEngine search = new ObjSearchEngine(new Sink(), new object());
			search.SetConnectionString(connection);
			search.SetQueryType((int) ObjsearchQueryTypes.qtVendors);
			search.SetSearchCriteria(new SearchCriteria { NameStartsWith = "Ac" }.Unwrap());
			search.Search();
			Assert.Contains("<VendorQueryRq><NameFilter><MatchCriterion>StartsWith</MatchCriterion><Name>Ac</Name></NameFilter></VendorQueryRq>", search.GetRequestAggregate());
			// The stand-in ignores the filters and returns every vendor.
			ObjSearchResultList results = new ObjSearchResultList(search.GetResults(), true);
			Assert.Equal(2, results.Count);
			Assert.Equal("Acme Supplies", results[0].ResultName);
			Assert.StartsWith("<VendorRet><ListID>" + results[0].ResultId + "</ListID>", results[0].Aggregate);
			Assert.Equal(0, search.GetRemainingResults());
		}

		[Fact]
		public void SearchWithoutQueryTypeIsRejected() {
			ObjSearchEngine search = new ObjSearchEngine(new Sink(), new object());
			NativeException error = Assert.ThrowsAny<NativeException>(() => search.Search());
			Assert.Equal(201, error.GetCode());
		}
	}
}
