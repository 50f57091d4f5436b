using System.Net.NetworkInformation;
using Xunit;

namespace ValreTor.WPF.Tests
{
    public class InternetCSTests
    {
        [Fact]
        public void ReachableHostAnswersSuccess()
        {
            Assert.Equal(IPStatus.Success, InternetCS.IsConnectedToInternet("localhost"));
        }

        /// <summary>
        /// The site's host can't be looked up here: the check must say so, not throw.
        /// </summary>
        [Fact]
        public void UnreachableSiteAnswersOtherStatus()
        {
            Assert.NotEqual(IPStatus.Success, InternetCS.IsConnectedToInternet());
        }
    }
}
