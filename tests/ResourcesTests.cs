/*
 * Checks that the update resource parses as a URI ending in the expected zip file.
 */
using System;
using System.Linq;
using Xunit;

namespace dorreDor.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void UpdateAddressIsEmbedded()
        {
            var uri = new Uri(Properties.Resources.UriUpdates);

            Assert.Equal("DRAREREX_ToolsBIM.zip", uri.Segments.Last());
        }
    }
}
