using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class QbobjectTests {
		// The engine the Qbobject component creates, set up as its ObjectName/ObjectType/QBConnectionString do.
		private static QueryRequest NewQuery(string company) {
			QueryRequest query = new QueryRequest(new Sink(), new object());
			query.SetObjectName("Vendor");
			query.SetObjectType("List");
			query.SetConnectionString("CompanyFile=\"" + company + "\" ApplicationName=\"Tests\"");
			return query;
		}

		[Fact]
		public void AddsAnObjectAndFindsItByName() {
			string company = "objects-" + Guid.NewGuid().ToString("N") + ".qbw";
			QueryRequest adder = NewQuery(company);
			adder.AddResponseField("Name", "Delta Tools");
			adder.AddResponseField("CompanyName", "Delta Tools Inc");
			adder.SendAdd();

			QueryRequest reader = NewQuery(company);
			reader.IsVersionSupported("Delta Tools");
			QBObjectResultList results = new QBObjectResultList(reader.GetResults(), true);
			Assert.Equal(1, results.Count);
			Assert.Equal("Vendor", results[0].ObjectName);
			Assert.Contains("<CompanyName>Delta Tools Inc</CompanyName>", results[0].Aggregate);
		}

		[Fact]
		public void LookupByNameNeedsAListObject() {
			QueryRequest query = NewQuery("objects.qbw");
			query.SetObjectType("Txn");
			Assert.Equal(451, Assert.ThrowsAny<NativeException>(() => query.IsVersionSupported("Delta Tools")).GetCode());
		}
	}
}
