using System;
using System.IO;
using System.Xml;
using Xunit;

namespace ValreTor.WPF.Tests
{
    /// <summary>
    /// The Data files that ship beside the program, read the way MainWindow reads them.
    /// </summary>
    public class DataTests
    {
        private static XmlNodeList Load(string name)
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));
            return document.DocumentElement.ChildNodes;
        }

        /// <summary>
        /// Radio(), TimerO_event and Button_Click index both files by the hour.
        /// </summary>
        [Fact]
        public void EveryHourHasARadioEntryAndAnAd()
        {
            XmlNodeList radio = Load("radio.xml"), ads = Load("ads.xml");
            for (int hour = 0; hour < 24; hour++)
            {
                foreach (var name in new[] { "url", "title", "genre" })
                    Assert.NotNull(radio[hour].Attributes[name]);
                foreach (var name in new[] { "pic", "url" })
                    Assert.NotEmpty(ads[hour].Attributes[name].Value);
            }
        }

        /// <summary>
        /// Playlist_Update reads two children per track and takes entry n of favorite.xml as the
        /// flag of track n.
        /// </summary>
        [Fact]
        public void EveryTrackHasItsFieldsAndItsFavoriteEntry()
        {
            XmlNodeList playlist = Load("playlist.xml"), favorite = Load("favorite.xml");
            Assert.NotEqual(0, playlist.Count);
            Assert.Equal(playlist.Count, favorite.Count);
            Assert.NotEmpty(((XmlElement)favorite[0].ParentNode).GetAttribute("version"));
            for (int n = 0; n < playlist.Count; n++)
            {
                Convert.ToInt32(playlist[n].Attributes["id"].Value);
                foreach (var name in new[] { "track", "date", "src" })
                    Assert.NotNull(playlist[n].ChildNodes[0].Attributes[name]);
                foreach (var name in new[] { "artist", "link", "img", "genre" })
                    Assert.NotNull(playlist[n].ChildNodes[1].Attributes[name]);
                Assert.Equal(playlist[n].Attributes["id"].Value, favorite[n].Attributes["id"].Value);
                Assert.Contains(favorite[n].Attributes["fav"].Value, new[] { "true", "false" });
            }
        }
    }
}
