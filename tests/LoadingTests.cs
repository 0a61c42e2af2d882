using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.TrlLoading.Conditions;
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

        [Fact]
        public void SPObjectsLoadActivityScriptsTheProvidersSqlObject()
        {
            string folder = Harness.Folder("SPSqlObject=sp1,dbo");
            SequenceActivity script = Harness.ScriptWorkflow();

            Run run = Harness.Load(typeof(SPObjectsLoadActivity), folder, new Dictionary<string, object> { { "ScriptWorkflow", script } }, null);

            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "SPSqlObject" }, run.Provider.Asked);
            Assert.Equal(new[] { "SPSqlObject:sp1,dbo" }, Harness.Scripted(script, "SPSqlObject"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UDFLoadActivityLoadsReturnedTableColumnsOnlyForTableFunctions(bool bTableValued)
        {
            string folder = Harness.Folder("UdfProperties=f1,dbo", "UdfParameters=@p,int", "UdfTableParamColumns=c1,int", "ExtendedPropertiesList_Columns=c1,MS_Description", "ExtendedPropertiesList_Parameters=@p,MS_Description");

            Run run = Harness.Load(typeof(UDFLoadActivity), folder, null, bTableValued ? (Action<Run>)(r => r.Provider.Answers["UdfTableParamColumns"] = new[] { "c1" }) : null,
                "UdfProperties", "UdfParameters", "UdfTableParamColumns", "ExtendedPropertiesList_Columns", "ExtendedPropertiesList_Parameters");

            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "UdfProperties", "UdfTableParamColumns" }, run.Provider.Asked);
            Assert.Equal(bTableValued
                ? new[] { "UdfProperties:f1,dbo", "UdfParameters:@p,int", "ExtendedPropertiesList_Parameters:@p,MS_Description", "UdfTableParamColumns:c1,int", "ExtendedPropertiesList_Columns:c1,MS_Description" }
                : new[] { "UdfProperties:f1,dbo", "UdfParameters:@p,int", "ExtendedPropertiesList_Parameters:@p,MS_Description" }, run.Monitor.Loaded);
        }
    }
}
