/*
 * Checks that six ResourceStrings properties return their expected English texts from the embedded
 * resources, so a renamed key or changed text fails this single fact.
 */
using AutoMate.ExpressionBuilder.Resources;
using Xunit;

namespace AutoMate.ExpressionBuilder.Tests
{
    public class ResourceStringsTests
    {
        [Fact]
        public void ResourceStringsAreReadFromTheEmbeddedResources()
        {
            Assert.Equal("Cancel", ResourceStrings.Cancel);
            Assert.Equal("Description", ResourceStrings.Description);
            Assert.Equal("Filter", ResourceStrings.Filter);
            Assert.Equal("Help", ResourceStrings.Help);
            Assert.Equal("Insert", ResourceStrings.Insert);
            Assert.Equal("Expression Builder", ResourceStrings.Title);
        }
    }
}
