using System;
using App.Transactions;
using nsoftware.ZenviRio;
using Xunit;

namespace ZenviRio.Tests {
	public class PricelevelTests {
		[Fact]
		public void AddsAPerItemLevelAndGetsItByName() {
			string connection = "CompanyFile=\"levels-" + Guid.NewGuid().ToString("N") + ".qbw\" ApplicationName=\"Tests\"";
			// The engine the Pricelevel component creates, set as its PriceLevelName and Items do.
			ComponentCore level = new ComponentCore(new Sink(), new object());
			level.SetConnectionString(connection);
			level.SetName("Wholesale");
			new PriceLevelItemList(level.GetItems(), false).Add(new PriceLevelItem { ItemName = "Widget", CustomPrice = "9.00" });
			level.SendAdd();
			Assert.Contains("<PriceLevelPerItem><ItemRef><FullName>Widget</FullName></ItemRef><CustomPrice>9.00</CustomPrice></PriceLevelPerItem>", level.RequestXml);

			ComponentCore reader = new ComponentCore(new Sink(), new object());
			reader.SetConnectionString(connection);
			reader.GetByName("Wholesale");
			Assert.Equal(level.GetListId(), reader.GetListId());
			Assert.True(reader.GetIsActive());
			PriceLevelItem item = new PriceLevelItemList(reader.GetItems(), false)[0];
			Assert.Equal("Widget", item.ItemName);
			Assert.Equal("9.00", item.CustomPrice);
		}

		[Fact]
		public void VersionBelow40IsRefused() {
			ComponentCore level = new ComponentCore(new Sink(), new object());
			NativeException error = Assert.ThrowsAny<NativeException>(() => level.SetQbxmlVersion("3.0"));
			Assert.Equal(752, error.GetCode());
		}
	}
}
