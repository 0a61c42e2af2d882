using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Views;
using Xunit;

namespace Backend.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void ViewLoadActivityReportsPropertiesThenColumns()
        {
            string folder = Harness.Folder("ViewProperties=v1,dbo", "ViewColumns=id,int;name,nvarchar");

            Run run = Harness.Load(typeof(ViewLoadActivity), folder, null, null, "ViewProperties", "ViewColumns");

            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "ViewProperties:v1,dbo", "ViewColumns:id,int|name,nvarchar" }, run.Monitor.Loaded);
        }
    }
}
