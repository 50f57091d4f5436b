/*
 * Runs a desktop music player and an hourly internet radio that share one BASS channel, with
 * playlist and favourites grids, an hourly ad banner, update and new-track popups, and
 * hide-on-close. The constructor starts a background download of the playlist, radio and ad XML
 * into Data, checks the version, opens BASS and starts four DispatcherTimers. Track copies the
 * selected grid row into the current-track fields; BPlay_Click opens or toggles that track, and
 * BNext_Click and BPrew_Click move the selection and then call both. Radio picks the hour's
 * station for BRadio_Click, while stream, playStat and rPlay record which side holds the channel.
 */
namespace ValreTor.WPF
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Tulpep.NotificationWindow;
    using Un4seen.Bass;
    using System.Windows.Threading;
    using System.Xml;
    using Image = System.Windows.Controls.Image;
    using Size = System.Drawing.Size;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// stream is the single BASS channel that the player and the radio share, so each side
        /// stops and frees it before opening its own. id holds the current track's id, which
        /// BNext_Click, BPrew_Click and the favourite handlers look up again in the grids. online
        /// is the listener figure shown in lOnline. m and s drive the radio's elapsed clock: m is
        /// the last wall-clock second seen, s the seconds counted since the station started.
        /// otbivka is a separate channel created once at startup and played by TimerR_event near
        /// the end of an hour.
        /// </summary>
        public int stream, id, nTrack, online, nRadio, m, s, otbivka;
        /// <summary>
        /// These strings act as state flags. playStat is "player" or "radio" for whichever side
        /// last took the channel. listStat equal to "favorite" makes Track, BNext_Click and
        /// BPrew_Click use the favourites grid; any other value, null at startup included, means
        /// the playlist grid. rPlay is "play", "pause" or "stop", and pausing the radio only mutes
        /// it. stRadio is "local" when the hour plays a random playlist track instead of a station.
        /// fName and fRadio are the addresses handed to BASS; notLink is the update popup's target.
        /// </summary>
        public string fName, fRadio, tTrack, tArtist, tDate, tImg, tLink, tFav, playStat, listStat, stRadio, rPlay, notLink;
        /// <summary>
        /// collection backs the playlist grid and collectionFav the favourites grid. Both are
        /// created on the first Playlist_Update and afterwards only cleared and refilled, so the
        /// grids keep their ItemsSource.
        /// </summary>
        public ObservableCollection<Item> collection = null, collectionFav = null;
        private Image imgF;
        /// <summary>
        /// timer moves the player's position every 30 ms and is started only when BPlay_Click
        /// starts or resumes a track; timerR refreshes the radio clock every 30 ms from startup on;
        /// timerO changes the banner and listener figure every 10 s; timerA repeats the download
        /// and version check every hour.
        /// </summary>
        private DispatcherTimer timer, timerR, timerO, timerA;
        private Random rand;
        public PopupNotifier popup;
        /// <summary>
        /// How many tracks BPlay_Click has skipped in a row because they could not be opened. It
        /// falls back to 0 as the skips return.
        /// </summary>
        private int skipped;
        internal static ProcessArgDelegate ProcessArg;

        public MainWindow()
        {
            this.InitializeComponent();

            // The download runs on a low-priority background thread because it loads several
            // remote XML files; it ends by calling Playlist_Update, which hands the grid rebuild
            // to the UI thread.
            var thread = new Thread(Update_XML);
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
            // Upgrade runs here on the UI thread and holds up startup until the remote version
            // file has loaded or failed.
            Upgrade();

            // Opens the default output device (-1) at 44100 Hz; the stream calls that follow need
            // this first.
            Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
            // The chime channel is created once here and replayed by TimerR_event, rather than
            // reopened every hour.
            otbivka = Bass.BASS_StreamCreateURL("https://valretor.example/wp-content/uploads/radio.mp3", 0, BASSFlag.BASS_DEFAULT, null, IntPtr.Zero);
            // Start volume for the player; TVolume_ValueChanged keeps RVolume in step with it.
            TVolume.Value = 0.3;
            // Fills the grids from the files already on disk, so the window has rows before the
            // download thread finishes.
            Playlist_Update();
            Tab.SelectedIndex = 1;
            // Tag "0" lets Timer_event move the seek slider; the mouse handlers set "1" while it
            // is being dragged.
            STrack.Tag = "0";
            rand = new Random();
            // The starting listener figure is drawn from a range fixed for the current hour: at 9
            // o'clock Random.Next(74345, 102345) gives a value from 74345 to 102344. TimerO_event
            // then moves it every 10 s.
            switch (DateTime.Now.Hour)
            {
                case 0:
                    online = rand.Next(308345, 486547);
                    break;
                case 1:
                    online = rand.Next(230345, 308345);
                    break;
                case 2:
                    online = rand.Next(30345, 33345);
                    break;
                case 3:
                    online = rand.Next(20345, 25345);
                    break;
                case 4:
                    online = rand.Next(19345, 21345);
                    break;
                case 5:
                    online = rand.Next(19345, 21345);
                    break;
                case 6:
                    online = rand.Next(18345, 19345);
                    break;
                case 7:
                    online = rand.Next(18345, 46345);
                    break;
                case 8:
                    online = rand.Next(46345, 74345);
                    break;
                case 9:
                    online = rand.Next(74345, 102345);
                    break;
                case 10:
                    online = rand.Next(102345, 130345);
                    break;
                case 11:
                    online = rand.Next(130345, 158345);
                    break;
                case 12:
                    online = rand.Next(158345, 186345);
                    break;
                case 13:
                    online = rand.Next(186345, 214345);
                    break;
                case 14:
                    online = rand.Next(214345, 243274);
                    break;
                case 15:
                    online = rand.Next(243274, 273274);
                    break;
                case 16:
                    online = rand.Next(273274, 303274);
                    break;
                case 17:
                    online = rand.Next(303274, 333274);
                    break;
                case 18:
                    online = rand.Next(333274, 363274);
                    break;
                case 19:
                    online = rand.Next(363274, 393274);
                    break;
                case 20:
                    online = rand.Next(393274, 423274);
                    break;
                case 21:
                    online = rand.Next(423274, 453274);
                    break;
                case 22:
                    online = rand.Next(453274, 483274);
                    break;
                case 23:
                    online = rand.Next(483274, 486547);
                    break;
            }
            // The custom format "0 000" puts a space before the last three digits, so 74345 shows
            // as "74 345" and 5 as "0 005".
            lOnline.Text = string.Format("Слушателей онлайн: {0:0 000}", online);
            timer = new DispatcherTimer();
            timerR = new DispatcherTimer();
            timerO = new DispatcherTimer();
            timerA = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            timerR.Interval = new TimeSpan(0, 0, 0, 0, 30);
            timerO.Interval = new TimeSpan(0, 0, 0, 10);
            timerA.Interval = new TimeSpan(1, 0, 0);
            timer.Tick += Timer_event;
            timerR.Tick += TimerR_event;
            timerO.Tick += TimerO_event;
            timerA.Tick += TimerA_event;
            timerO.Start();
            // nRadio gets the current hour before the radio clock starts, giving TimerR_event a
            // baseline for its hour-change check; the clock runs from startup so the
            // time-to-the-hour labels update before any station plays.
            nRadio = DateTime.Now.Hour;
            timerR.Start();
            timerA.Start();
            // Called directly so the banner and figure appear now instead of after the first 10 s
            // interval.
            TimerO_event(this, EventArgs.Empty);
            // Track reads the selected row, so a row is selected first; with an empty grid Track
            // shows the empty-list message instead.
            GPlaylist.SelectedIndex = 0;
            Track();
            // Neither side is playing yet, so the first BRadio_Click takes its default branch and
            // opens a station.
            rPlay = "stop";
        }

        /// <summary>
        /// Click handler of the update popup; Upgrade sets notLink before the popup is shown.
        /// </summary>
        public void popup_Click(object sender, EventArgs e)
        {
            OpenLink(notLink);
        }

        /// <summary>
        /// Opens only absolute http or https addresses in the default handler; anything else, null
        /// included, makes Uri.TryCreate fail and is ignored without error.
        /// </summary>
        private static void OpenLink(string link)
        {
            if (Uri.TryCreate(link, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Hourly repeat of the constructor's refresh: a new low-priority download thread, then a
        /// version check on the UI thread.
        /// </summary>
        public void TimerA_event(object sender, EventArgs e)
        {
            var thread = new Thread(Update_XML);
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
            Upgrade();
        }

        /// <summary>
        /// Every 10 s this shows the banner for the current hour from ads.xml and moves the
        /// listener figure up or down according to the time of day.
        /// </summary>
        public void TimerO_event(object sender, EventArgs e)
        {
            XmlDocument XMLads = new XmlDocument();
            XMLads.Load("Data/ads.xml");
            XmlNodeList nodes = XMLads.DocumentElement.ChildNodes;
            // ads.xml needs one child per hour, indexed 0 to 23; a missing entry or attribute or a
            // bad image address is caught, and the old banner stays.
            try
            {
                IAdb.Source = new BitmapImage(new Uri(nodes[DateTime.Now.Hour].Attributes["pic"].Value));
            }
            catch
            {
            }
            rand = new Random();
            // Per-tick change by hour band, upper bounds exclusive: 0 to 1 o'clock loses 620 to
            // 629, 2 to 6 loses 4 to 7, 7 to 14 gains 70 to 89, and 15 to 23 gains 60 to 79. At
            // 360 ticks an hour, a gain of about 80 a tick adds roughly 28800 an hour.
            if ((DateTime.Now.Hour >= 0) && (DateTime.Now.Hour < 2))
            {
                online = online - rand.Next(620, 630);
            }
            if ((DateTime.Now.Hour >= 2) && (DateTime.Now.Hour < 7))
            {
                online = online - rand.Next(4, 8);
            }
            if ((DateTime.Now.Hour >= 7) && (DateTime.Now.Hour < 15))
            {
                online = online + rand.Next(70, 90);
            }
            if ((DateTime.Now.Hour >= 15) && (DateTime.Now.Hour <= 23))
            {
                online = online + rand.Next(60, 80);
            }
            // These resets fire only in the first 10 s of an hour, the same length as the timer
            // interval, so about one tick lands in each window; each one sets the figure near a
            // band's starting level, such as 18000 to 18499 at 7:00.
            if ((DateTime.Now.Hour == 0) && (DateTime.Now.Minute == 0) && (DateTime.Now.Second < 10))
            {
                online = rand.Next(480000, 480500);
            }
            if ((DateTime.Now.Hour == 2) && (DateTime.Now.Minute == 0) && (DateTime.Now.Second < 10))
            {
                online = rand.Next(30000, 30500);
            }
            if ((DateTime.Now.Hour == 7) && (DateTime.Now.Minute == 0) && (DateTime.Now.Second < 10))
            {
                online = rand.Next(18000, 18500);
            }
            if ((DateTime.Now.Hour == 15) && (DateTime.Now.Minute == 0) && (DateTime.Now.Second < 10))
            {
                online = rand.Next(250000, 250500);
            }
            lOnline.Text = string.Format("Слушателей онлайн: {0:0 000}", online);
        }

        /// <summary>
        /// Every 30 ms this restarts the radio when a local track ends or the hour changes, plays
        /// the chime before the hour, and refreshes the radio clock labels.
        /// </summary>
        private void TimerR_event(object sender, EventArgs e)
        {
            // In local mode the station is a finite playlist track, so reaching its end restarts
            // the radio; setting rPlay to "stop" makes BRadio_Click call Radio and pick a new
            // random track.
            if ((Bass.BASS_ChannelGetPosition(stream, BASSMode.BASS_POS_BYTES) >= Bass.BASS_ChannelGetLength(stream, BASSMode.BASS_POS_BYTES)) && (stRadio == "local") && (playStat == "radio") && (rPlay == "play"))
            {
                Bass.BASS_ChannelStop(stream);
                Bass.BASS_StreamFree(stream);
                rPlay = "stop";
                BRadio_Click(sender, new RoutedEventArgs());
            }
            // A new hour means a new entry in radio.xml; Radio, called inside BRadio_Click,
            // refreshes nRadio, so this fires once per hour.
            if ((DateTime.Now.Hour != nRadio) && (playStat == "radio") && (rPlay == "play"))
            {
                Bass.BASS_ChannelStop(stream);
                Bass.BASS_StreamFree(stream);
                rPlay = "stop";
                BRadio_Click(sender, new RoutedEventArgs());
            }
            // The condition holds for all of second 53, so it is met on many 30 ms ticks in a row;
            // the chime is left out in the 21 and 22 o'clock hours and plays at the radio slider's
            // volume.
            if ((DateTime.Now.Minute == 59) && (DateTime.Now.Second == 53) && (playStat == "radio") && (rPlay == "play"))
            {
                if ((DateTime.Now.Hour != 21) && (DateTime.Now.Hour != 22))
                {
                    Bass.BASS_ChannelSetAttribute(otbivka, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(RVolume.Value));
                    Bass.BASS_ChannelPlay(otbivka, false);
                }
            }
            if (rPlay != "play")
            {
                LRadioCur.Text = "--:--";
            }
            else
            {
                // Whole seconds are counted by watching the wall-clock second change, not the
                // stream position.
                if (m != DateTime.Now.Second)
                {
                    // DivRem writes the remainder into the field m, so the format shows s as
                    // minutes and seconds (s = 75 gives "01:15"). The next line must then put the
                    // current second back into m, or the change test above would compare against
                    // that remainder.
                    LRadioCur.Text = string.Format("{0:00}:{1:00}", Math.DivRem(s, 60, out m), m);
                    m = DateTime.Now.Second;
                    s = s + 1;
                }
            }
            // Time left to the top of the hour and the slider position in seconds since the hour
            // began: at 14:20:05 the label reads "39:54" and the slider 1205.
            LRadioDur.Text = string.Format("{0:00}:{1:00}", (59 - DateTime.Now.Minute), (59 - DateTime.Now.Second));
            SlRadio.Value = (DateTime.Now.Minute * 60) + DateTime.Now.Second;
        }

        /// <summary>
        /// Every 30 ms while a track plays, this moves the seek slider unless it is being dragged,
        /// shows the elapsed time, and moves on to the next track at the end.
        /// </summary>
        private void Timer_event(object sender, EventArgs e)
        {
            if ((string)STrack.Tag == "0")
            {
                STrack.Value = Bass.BASS_ChannelGetPosition(stream, BASSMode.BASS_POS_BYTES);
            }
            int tSecs = (int)Bass.BASS_ChannelBytes2Seconds(stream, Bass.BASS_ChannelGetPosition(stream, BASSMode.BASS_POS_BYTES));
            if (tSecs == -1)
            {
                LPlayerCur.Text = "--:--:--";
            }
            else 
            {
                // hh:mm:ss by two divisions: 3725 s gives 1 h with 125 left over, then 2 min with
                // 5 left over, shown as "01:02:05". The locals m and n here hide the field m, so
                // the radio clock is untouched.
                LPlayerCur.Text = string.Format("{0:00}:{1:00}:{2:00}", Math.DivRem(tSecs, 3600, out int m), Math.DivRem(m, 60, out int n), n);
            }
            // At the end of the track the channel is freed and BNext_Click selects and opens the
            // next row of the active list, wrapping after the last.
            if (Bass.BASS_ChannelGetPosition(stream, BASSMode.BASS_POS_BYTES) >= Bass.BASS_ChannelGetLength(stream, BASSMode.BASS_POS_BYTES))
            {
                STrack.Value = 0;
                Bass.BASS_ChannelStop(stream);
                Bass.BASS_StreamFree(stream);
                BNext_Click(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Copies the selected row of the active grid into the current-track fields and updates the
        /// player tab. Only the active list's count is checked, so a row of it must be selected.
        /// </summary>
        public void Track()
        {
            if ((listStat == "favorite" ? GFavorite : GPlaylist).Items.Count != 0)
            {
                if (listStat == "favorite")
                {
                    Item item = (Item)GFavorite.SelectedItem;
                    id = item.id;
                    fName = item.song;
                    tTrack = item.track;
                    tArtist = item.artist;
                    tDate = item.date;
                    tImg = item.img;
                    tLink = item.link;
                    tFav = item.favorite;
                }
                else
                {
                    Item item = (Item)GPlaylist.SelectedItem;
                    id = item.id;
                    fName = item.song;
                    tTrack = item.track;
                    tArtist = item.artist;
                    tDate = item.date;
                    tImg = item.img;
                    tLink = item.link;
                    tFav = item.favorite;
                }
                // favorite holds the grid icon path, which doubles as the favourite flag:
                // Favorite1 means not a favourite and selects resource fIAdd1 for the button,
                // anything else fIAdd2.
                if (tFav == "Images/Favorite1.png")
                {
                    imgF = (Image)this.FindResource("fIAdd1");
                }
                else
                {
                    imgF = (Image)this.FindResource("fIAdd2");
                }
                IFavAdd.Source = imgF.Source;
                LTrack1.Text = tTrack;
                LTrack2.Text = tArtist;
                LTrack3.Text = tDate;
                // A null or relative cover address makes the Uri constructor throw, and the packed
                // logo is shown instead.
                try
                {
                    ITImg.Source = new BitmapImage(new Uri(tImg));
                }
                catch
                {
                    ITImg.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Logo.png"));
                }
            }
            else
            {
                LTrack1.Text = "";
                LTrack2.Text = "Плейлист пуст, пропробуйте перезапустить приложение";
                LTrack3.Text = "";
            }
        }

        /// <summary>
        /// Compares the version on favorite.xml's root with the one in the remote upgrade file and,
        /// when they differ, shows a popup whose click opens the upgrade file's url attribute. If
        /// the remote file cannot be loaded, the check ends silently.
        /// </summary>
        public void Upgrade()
        {
            XmlDocument XMLfav = new XmlDocument();
            XmlDocument XMLupg;
            try
            {
                XMLfav.Load("Data/favorite.xml");
            }
            catch
            {
                // Without a readable local file, an in-memory root with the built-in version is
                // used for the comparison; nothing is saved here.
                XmlElement elements = XMLfav.CreateElement("favorite");
                elements.SetAttribute("version", "1.2.5.4");
                XMLfav.AppendChild(elements);
            }
            XMLupg = new XmlDocument();
            try
            {
                XMLupg.Load("https://valretor.example/ksres/upgrade_win.xml");
            }
            catch
            {
                return;
            }
            // Update_XML writes the built-in version onto favorite.xml's root each time it saves
            // that file, so this compares that value with the server's.
            if (XMLfav.DocumentElement.GetAttribute("version") != XMLupg.DocumentElement.GetAttribute("version"))
            {
                popup = new PopupNotifier();
                popup.Image = Properties.Resources.Logo; // картинка всплывающего окна//
                popup.ImageSize = new Size(96, 96);
                popup.TitleText = "www.valretor.example";
                popup.ContentFont = new Font("Corriner", 10); //шрифт контента//
                popup.TitleFont = new Font("Corriner", 12); // шрифт заголовка
                popup.Delay = 10000; // продолжительнсть жизни уведомления//
                popup.ShowGrip = false; // показывать ли ползунок управления//
                popup.ContentText = "Пожалуйста, скачайте новую версию приложения на сайте valretor.example";
                // Kept in the field because popup_Click reads it when the popup is clicked.
                notLink = XMLupg.DocumentElement.GetAttribute("url");
                popup.Click += popup_Click; //при нажатии на уведомление будет открываться адрес по ссылке //
                // The popup is raised through the dispatcher so it runs on the UI thread; both
                // callers, the constructor and TimerA_event, are already on it, and there Invoke
                // runs the action at once.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    popup.Popup();
                }));
            }
        }

        /// <summary>
        /// Runs on a background thread. It reads the local playlist and favourites, downloads the
        /// remote playlist and, if that succeeds, writes a new favorite.xml aligned entry by entry
        /// with it, keeping each id's flag and announcing ids the local playlist lacked. It then
        /// saves the remote playlist, radio and ad files and rebuilds the grids.
        /// </summary>
        public void Update_XML()
        {
            XmlDocument XMLPlist = new XmlDocument();
            try
            {
                // This local copy is the previous download and serves only to tell which ids are
                // new; Playlist.xml here and playlist.xml below name one file under Windows'
                // default case-insensitive paths.
                XMLPlist.Load("Data/Playlist.xml");
            }
            catch
            {
                XmlElement elements = XMLPlist.CreateElement("playlist");
                XMLPlist.AppendChild(elements);
            }
            XmlNodeList nodesP = XMLPlist.DocumentElement.ChildNodes;
            XmlDocument XMLFav = new XmlDocument();
            try
            {
                XMLFav.Load("Data/favorite.xml");
            }
            catch
            {
                XmlElement elements = XMLFav.CreateElement("favorite");
                elements.SetAttribute("version", "1.2.5.4");
                XMLFav.AppendChild(elements);
            }
            XmlNodeList nodesF = XMLFav.DocumentElement.ChildNodes;
            XmlDocument XMLPlistN = new XmlDocument();
            bool loaded = true;
            try
            {
                XMLPlistN.Load("https://valretor.example/ksres/playlist.xml");
            }
            catch
            {
                // When the server cannot be reached, the playlist step rewrites no file, and the
                // grids are rebuilt from what is already on disk.
                loaded = false;
            }
            if (loaded)
            {
                XmlNodeList nodesPn = XMLPlistN.DocumentElement.ChildNodes;
                XmlDocument XMLFavn = new XmlDocument();
                XmlElement root = XMLFavn.CreateElement("favorite");
                root.SetAttribute("version", "1.2.5.4");
                XMLFavn.AppendChild(root);
                // An empty remote playlist leaves favorite.xml as it was, though the empty list is
                // still saved below.
                if (nodesPn.Count != 0)
                {
                    // Walking backwards and prepending each item leaves the new favourites in the
                    // remote playlist's order, which Playlist_Update and the favourite toggles
                    // rely on: entry n of each file describes the same track. For a remote list
                    // with ids 5, 8, 2 the new root ends as 5, 8, 2.
                    for (int n = (nodesPn.Count - 1); n >= 0; n--)
                    {
                        int matches = 0;
                        XmlElement item = XMLFavn.CreateElement("item");
                        item.SetAttribute("id", nodesPn[n].Attributes["id"].Value);
                        item.SetAttribute("fav", "false");
                        // The flag carries over by exact string match of id; an id that is not
                        // found, or is found with any fav value but "true", stays "false".
                        for (int f = (nodesF.Count - 1); f >= 0; f--)
                        {
                            if (nodesF[f].Attributes["id"].Value == nodesPn[n].Attributes["id"].Value)
                            {
                                if (nodesF[f].Attributes["fav"].Value == "true")
                                {
                                    item.SetAttribute("fav", "true");
                                }
                                break;
                            }
                        }
                        root.PrependChild(item);
                        // Here ids are compared as integers, so "07" and "7" count as the same
                        // track; an id absent from the old local playlist counts as new.
                        for (int m = (nodesP.Count - 1); m >= 0; m--)
                        {
                            if (Convert.ToInt32(nodesPn[n].Attributes["id"].Value) == Convert.ToInt32(nodesP[m].Attributes["id"].Value))
                            {
                                matches += 1;
                                break;
                            }
                        }
                        if (matches == 0)
                        {
                            // A popup and link of its own: the popup field and notLink belong to
                            // Upgrade, which runs on the UI thread meanwhile.
                            PopupNotifier popup = new PopupNotifier();
                            popup.Image = Properties.Resources.Logo; // картинка всплывающего окна//
                            popup.ImageSize = new Size(96, 96);
                            popup.TitleText = "www.valretor.example";
                            popup.ContentFont = new Font("Corriner", 10); //шрифт контента//
                            popup.TitleFont = new Font("Corriner", 12); // шрифт заголовка
                            popup.Delay = 10000; // продолжительнсть жизни уведомления//
                            popup.ShowGrip = false; // показывать ли ползунок управления//
                            // Child 0 of a playlist entry holds the track title and child 1 the
                            // link, the same layout Playlist_Update reads.
                            popup.ContentText = "Новый трек на valretor.example: " + nodesPn.Item(n).ChildNodes[0].Attributes["track"].Value;
                            string link = nodesPn.Item(n).ChildNodes[1].Attributes["link"].Value;
                            popup.Click += (sender, e) => OpenLink(link); //при нажатии на уведомление будет открываться адрес по ссылке//
                            // Invoke blocks this thread until the UI thread has run Popup, since
                            // the notifier is shown from the UI thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                popup.Popup();
                            }));
                        }
                    }
                    XMLFavn.Save("Data/favorite.xml");
                }
                XMLPlistN.Save("Data/playlist.xml");
            }
            // Each extra file has its own try, so one failing does not skip the other, and a
            // failed download leaves the previous local copy in place.
            try
            {
                XMLPlistN.Load("https://valretor.example/ksres/radio.xml");
                XMLPlistN.Save("Data/radio.xml");
            } catch
            {
            }
            try { 
                XMLPlistN.Load("https://valretor.example/ksres/ads.xml");
                XMLPlistN.Save("Data/ads.xml");
            }
            catch
            {
            }
            // Rebuilds the grids from the files just written; Playlist_Update makes the collection
            // changes on the UI thread.
            Playlist_Update();
        }

        /// <summary>
        /// Rebuilds both grids from playlist.xml and favorite.xml. Entry n of favorite.xml supplies
        /// the flag for entry n of playlist.xml, so the two must share order. A track with no entry
        /// is not a favourite.
        /// </summary>
        public void Playlist_Update()
        {
            string favImg;
            XmlDocument XMLPlist = new XmlDocument();
            try
            {
                XMLPlist.Load("Data/playlist.xml");
            }
            catch
            {
                XmlElement elements = XMLPlist.CreateElement("playlist");
                XMLPlist.AppendChild(elements);
            }
            // Layout read for each entry: the id attribute, child 0 with track, date and src, and
            // child 1 with artist, link, img and genre.
            XmlNodeList nodeP = XMLPlist.DocumentElement.ChildNodes;
            XmlDocument XMLFav = new XmlDocument();
            try
            {
                // The file may be missing, or being saved by the download thread.
                XMLFav.Load("Data/favorite.xml");
            }
            catch
            {
                XmlElement elements = XMLFav.CreateElement("favorite");
                XMLFav.AppendChild(elements);
            }
            XmlNodeList nodeF = XMLFav.DocumentElement.ChildNodes;
            // Reading stays on the calling thread, which may be the download thread; the
            // collections bound to the grids are changed only inside this Invoke, on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (collection == null)
                {
                    collection = new ObservableCollection<Item>();
                    collectionFav = new ObservableCollection<Item>();
                    GPlaylist.ItemsSource = collection;
                    GFavorite.ItemsSource = collectionFav;
                }
                else
                {
                    collection.Clear();
                    collectionFav.Clear();
                }
                // A favourite row is added to both collections, so the favourites grid is a subset
                // of the playlist and is empty whenever the playlist is; BNext_Click counts on
                // that.
                for (int n = 0; n < nodeP.Count; n++)
                {
                    if (nodeF.Item(n)?.Attributes["fav"].Value == "true")
                    {
                        // Favorite3 marks favourites and Favorite1 the rest; the path is both the
                        // grid icon and the flag that BFavAdd_Click and the grid handlers test.
                        favImg = "Images/Favorite3.png";
                        collectionFav.Add(new Item { id = Convert.ToInt32(nodeP.Item(n).Attributes["id"].Value), track = nodeP.Item(n).ChildNodes[0].Attributes["track"].Value, artist = nodeP.Item(n).ChildNodes[1].Attributes["artist"].Value, date = nodeP.Item(n).ChildNodes[0].Attributes["date"].Value, favorite = favImg, song = nodeP.Item(n).ChildNodes[0].Attributes["src"].Value, link = nodeP.Item(n).ChildNodes[1].Attributes["link"].Value, img = nodeP.Item(n).ChildNodes[1].Attributes["img"].Value, album = nodeP.Item(n).ChildNodes[1].Attributes["genre"].Value });
                    }
                    else
                        favImg = "Images/Favorite1.png";
                    collection.Add(new Item { id = Convert.ToInt32(nodeP.Item(n).Attributes["id"].Value), track = nodeP.Item(n).ChildNodes[0].Attributes["track"].Value, artist = nodeP.Item(n).ChildNodes[1].Attributes["artist"].Value, date = nodeP.Item(n).ChildNodes[0].Attributes["date"].Value, favorite = favImg, song = nodeP.Item(n).ChildNodes[0].Attributes["src"].Value, link = nodeP.Item(n).ChildNodes[1].Attributes["link"].Value, img = nodeP.Item(n).ChildNodes[1].Attributes["img"].Value, album = nodeP.Item(n).ChildNodes[1].Attributes["genre"].Value });
                }
            }));
        }

        /// <summary>
        /// Picks the station for the current hour from radio.xml, which needs one entry per hour, 0
        /// to 23. A url of "_blank" plays a random playlist track instead; with an empty collection
        /// there is none to open.
        /// </summary>
        public void Radio()
        {
            XmlDocument XMLRadio = new XmlDocument();
            XMLRadio.Load("Data/radio.xml");
            XmlNodeList nodes = XMLRadio.DocumentElement.ChildNodes;
            // Recording the hour here lets TimerR_event detect the next hour change and switch
            // stations.
            nRadio = DateTime.Now.Hour;
            // Only "local" mode is restarted by TimerR_event when its stream reaches the end; a
            // station entry is changed only at the next hour.
            if (nodes[nRadio].Attributes["url"].Value != "_blank")
            {
                fRadio = nodes[nRadio].Attributes["url"].Value;
                LRadioStation.Text = nodes[nRadio].Attributes["title"].Value + " (" + nodes[nRadio].Attributes["genre"].Value + ")";
                stRadio = "global";
                // Both branches leave rPlay at "stop"; BRadio_Click sets "play" only once the
                // stream has opened.
                rPlay = "stop";
            }
            else
            {
                // rand.Next(Count) gives an index from 0 to Count - 1; the station label still
                // comes from the hour's entry.
                fRadio = collection.ElementAtOrDefault(rand.Next(collection.Count))?.song;
                LRadioStation.Text = nodes[nRadio].Attributes["title"].Value + " (" + nodes[nRadio].Attributes["genre"].Value + ")";
                stRadio = "local";
                rPlay = "stop";
            }
        }

        /// <summary>
        /// Radio button: opens the hour's station when stopped, and otherwise toggles between
        /// playing and muted. When offline it stops the channel and shows a message.
        /// </summary>
        private void BRadio_Click(object sender, RoutedEventArgs e)
        {
            if (InternetCS.IsConnectedToInternet() == IPStatus.Success)
            {
                // The player held the channel, so its stream is freed and its timer and labels are
                // reset before the radio opens.
                if (playStat != "radio")
                {
                    Bass.BASS_ChannelStop(stream);
                    Bass.BASS_StreamFree(stream);
                    timer.Stop();
                    STrack.Value = 0;
                    IPlay.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Play1.png"));
                    LPlayerCur.Text = "--:--";
                    LPlayerDur.Text = "--:--";
                }
                switch (rPlay)
                {
                    // Resuming from pause only restores the volume and restarts the elapsed count
                    // at zero: pausing never stops the channel, so a live station keeps streaming.
                    case "pause":
                        IRadio.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/LogoPause1.png"));
                        playStat = "radio";
                        rPlay = "play";
                        m = DateTime.Now.Second;
                        s = 0;
                        Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
                        break;
                    case "play":
                        // Pause is a mute: the volume goes to 0 and stays there, since both volume
                        // handlers write 0 while rPlay is "pause".
                        IRadio.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/LogoPlay1.png"));
                        playStat = "radio";
                        rPlay = "pause";
                        Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, 0);
                        break;
                    // Covers "stop" and null. If the stream cannot be opened, the handle is 0,
                    // rPlay stays "stop" as Radio left it and the icon is unchanged, so the next
                    // click tries again.
                    default:
                        Radio();
                        stream = Bass.BASS_StreamCreateURL(fRadio, 0, BASSFlag.BASS_UNICODE, null, IntPtr.Zero);
                        if (stream != 0)
                        {
                            Bass.BASS_ChannelPlay(stream, false);
                            timerR.Start();
                            IRadio.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/LogoPause1.png"));
                            playStat = "radio";
                            rPlay = "play";
                            m = DateTime.Now.Second;
                            s = 0;
                            Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
                        }
                        break;
                }
            }
            else
            {
                // When offline the radio is stopped and timerR halted, so the hour countdown
                // labels stop updating until a later click opens a station.
                Bass.BASS_ChannelStop(stream);
                Bass.BASS_StreamFree(stream);
                IRadio.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/LogoPlay1.png"));
                SlRadio.Value = 0;
                LRadioStation.Text = "Соединение с Интернет отсутствует, попробуйте позже";
                rPlay = "stop";
                timerR.Stop();
                Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
            }
        }

        /// <summary>
        /// Shows tab 3; the window also uses tab 4 for favourites, 0 for the player and 1 as the
        /// start tab.
        /// </summary>
        private void BMenu_Click(object sender, RoutedEventArgs e)
        {
            Tab.SelectedIndex = 3;
        }

        private void BFavorite_Click(object sender, RoutedEventArgs e)
        {
            Tab.SelectedIndex = 4;
        }

        /// <summary>
        /// Toggles the current track, found by id in the playlist collection, as a favourite,
        /// writes the flag into favorite.xml at the same index and rebuilds both grids.
        /// </summary>
        private void BFavAdd_Click(object sender, RoutedEventArgs e)
        {
            XmlDocument XMLFS = new XmlDocument();
            XMLFS.Load("Data/Favorite.xml");
            XmlNodeList nodesFS = XMLFS.DocumentElement.ChildNodes;
            int i = 0;
            for (int n = 0; n < collection.Count; n++)
            {
                if (collection[n].id == id)
                {
                    i = n;
                    break;
                }
            }
            if (collection[i].favorite == "Images/Favorite1.png")
            {
                collection[i].favorite = "Images/Favorite3.png";
                tFav = "Images/Favorite3.png";
                // Row i of the collection and entry i of favorite.xml are the same track only
                // because Update_XML writes favorite.xml in playlist order.
                nodesFS[i].Attributes["fav"].Value = "true";
                IFavAdd.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Favorite add2.png"));
            }
            else
            {
                collection[i].favorite = "Images/Favorite1.png";
                tFav = "Images/Favorite1.png";
                nodesFS[i].Attributes["fav"].Value = "false";
                IFavAdd.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Favorite add1.png"));
            }
            XMLFS.Save("Data/Favorite.xml");
            // Item raises no change notification, so the grids show the new icon only after this
            // rebuild, which reads the flags back from the saved file.
            Playlist_Update();
        }

        /// <summary>
        /// Previous track in the active list, wrapping from the first row to the last, and from no
        /// row when the current track has left the list. Only one grid keeps a selection.
        /// </summary>
        private void BPrew_Click(object sender, RoutedEventArgs e)
        {
            // The channel is freed first so that BPlay_Click, called at the end, opens the newly
            // selected track instead of toggling the old one.
            Bass.BASS_ChannelStop(stream);
            Bass.BASS_StreamFree(stream);
            timer.Stop();
            if (listStat == "favorite")
            {
                for (int n = 0; n < GFavorite.Items.Count; n++)
                {
                    Item item = (Item)GFavorite.Items[n];
                    if (item.id == id)
                    {
                        GFavorite.SelectedIndex = n;
                        break;
                    }
                }
                if (GFavorite.SelectedIndex <= 0)
                {
                    GFavorite.SelectedIndex = GFavorite.Items.Count - 1;
                    GPlaylist.SelectedIndex = -1;
                }
                else
                {
                    GFavorite.SelectedIndex--;
                    GPlaylist.SelectedIndex = -1;
                }
            }
            else
            {
                for (int n = 0; n < GPlaylist.Items.Count; n++)
                {
                    Item item = (Item)GPlaylist.Items[n];
                    if (item.id == id)
                    {
                        GPlaylist.SelectedIndex = n;
                        break;
                    }
                }
                if (GPlaylist.SelectedIndex <= 0)
                {
                    GPlaylist.SelectedIndex = GPlaylist.Items.Count - 1;
                    GFavorite.SelectedIndex = -1;
                }
                else
                {
                    GPlaylist.SelectedIndex--;
                    GFavorite.SelectedIndex = -1;
                }
            }
            // Track reads the new selection into the current-track fields before BPlay_Click opens
            // fName.
            Track();
            BPlay_Click(sender, e);
        }

        /// <summary>
        /// Play button: opens the current track when the channel is stopped, and otherwise pauses
        /// or resumes it. The radio is stopped first if it held the channel; when offline only a
        /// message is shown.
        /// </summary>
        private void BPlay_Click(object sender, RoutedEventArgs e)
        {
            if (InternetCS.IsConnectedToInternet() == IPStatus.Success)
            {
                // The radio held the channel: it is freed and the radio labels and state are
                // reset, so TimerR_event's end-of-track and hour checks no longer apply.
                if (playStat != "player")
                {
                    Bass.BASS_ChannelStop(stream);
                    Bass.BASS_StreamFree(stream);
                    IRadio.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/LogoPlay1.png"));
                    SlRadio.Value = 0;
                    LRadioStation.Text = "Место для вашего радио +70000000000";
                    rPlay = "stop";
                    Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
                }
                // The stopped case is where a new track gets opened; the callers that change track
                // free the channel beforehand so that this case is taken.
                switch (Bass.BASS_ChannelIsActive(stream))
                {
                    case BASSActive.BASS_ACTIVE_PAUSED:
                        Bass.BASS_ChannelPlay(stream, false);
                        timer.Start();
                        IPlay.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Pause1.png"));
                        playStat = "player";
                        break;
                    case BASSActive.BASS_ACTIVE_PLAYING:
                        Bass.BASS_ChannelPause(stream);
                        timer.Stop();
                        IPlay.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Play1.png"));
                        playStat = "player";
                        break;
                    case BASSActive.BASS_ACTIVE_STOPPED:
                        stream = Bass.BASS_StreamCreateURL(fName, 0, BASSFlag.BASS_DEFAULT, null, IntPtr.Zero);
                        if (stream != 0)
                        {
                            Bass.BASS_ChannelPlay(stream, false);
                            timer.Start();
                            IPlay.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Pause1.png"));
                            playStat = "player";
                            // The seek slider works in bytes: its maximum is the stream's byte
                            // length, and Timer_event and the mouse-up handler move it and the
                            // channel in that same unit.
                            STrack.Maximum = Bass.BASS_ChannelGetLength(stream, BASSMode.BASS_POS_BYTES);
                            STrack.Tag = "0";
                            // Duration in seconds from the byte length, formatted like the elapsed
                            // time: 245 s shows as "00:04:05".
                            int tSecs = (int)Bass.BASS_ChannelBytes2Seconds(stream, Convert.ToInt64(STrack.Maximum));
                            LPlayerDur.Text = string.Format("{0:00}:{1:00}:{2:00}", Math.DivRem(tSecs, 3600, out int m), Math.DivRem(m, 60, out int n), n);
                            Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
                        }
                        else if (skipped + 1 < (listStat == "favorite" ? GFavorite.Items.Count : GPlaylist.Items.Count))
                        {
                            // A track that cannot be opened is skipped by moving to the next one,
                            // until every track of the active list has failed once in a row.
                            skipped++;
                            // Worked case of three tracks that all fail: skipped goes 0, 1, 2
                            // across two nested BNext_Click calls, the third attempt finds 2 + 1
                            // not below 3 and stops, so each track was tried once; the decrements
                            // then bring skipped back to 0.
                            BNext_Click(sender, e);
                            skipped--;
                        }
                        break;
                }
            }
            else
            {
                LTrack1.Text = "";
                LTrack2.Text = "Соединение с Интернет отсутствует, попробуйте позже";
                LTrack3.Text = "";
            }
        }

        /// <summary>
        /// Next button and end-of-track step: frees the channel, moves the active grid's selection
        /// one row past the current track, wrapping to the first, then loads and plays it.
        /// </summary>
        private void BNext_Click(object sender, RoutedEventArgs e)
        {
            Bass.BASS_ChannelStop(stream);
            Bass.BASS_StreamFree(stream);
            timer.Stop();
            // Only the playlist count is tested, which also covers favourites mode because the
            // favourites grid is never larger than the playlist; with an empty list, Track shows
            // the empty-list message.
            if (GPlaylist.Items.Count != 0)
                if (listStat == "favorite")
                {
                    for (int n = 0; n < GFavorite.Items.Count; n++)
                    {
                        Item item = (Item)GFavorite.Items[n];
                        if (item.id == id)
                        {
                            GFavorite.SelectedIndex = n;
                            break;
                        }
                    }
                    // A current track no longer in the list leaves the selection as it was, and
                    // from -1 the increment selects row 0.
                    if (GFavorite.SelectedIndex == GFavorite.Items.Count - 1)
                    {
                        GFavorite.SelectedIndex = 0;
                        GPlaylist.SelectedIndex = -1;
                    }
                    else
                    {
                        GFavorite.SelectedIndex++;
                        GPlaylist.SelectedIndex = -1;
                    }
                }
                else
                {
                    for (int n = 0; n < GPlaylist.Items.Count; n++)
                    {
                        Item item = (Item)GPlaylist.Items[n];
                        if (item.id == id)
                        {
                            GPlaylist.SelectedIndex = n;
                            break;
                        }
                    }
                    if (GPlaylist.SelectedIndex == GPlaylist.Items.Count - 1)
                    {
                        GPlaylist.SelectedIndex = 0;
                        GFavorite.SelectedIndex = -1;
                    }

                    else
                    {
                        GPlaylist.SelectedIndex++;
                        GFavorite.SelectedIndex = -1;
                    }
                }
            Track();
            BPlay_Click(sender, e);
        }

        /// <summary>
        /// Opens the page link of the current track, looked up by id in the playlist collection;
        /// any error, including an empty collection, is swallowed.
        /// </summary>
        private void BLoad_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            for (int n = 0; n < collection.Count; n++)
            {
                if (collection[n].id == id)
                {
                    i = n;
                    break;
                }
            }
            try
            {
                OpenLink(collection[i].link);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens a fixed site page through the shell's default handler; BRemix_Click, BStar_Click,
        /// BMix_Click, BVideo_Click and BService_Click do the same for other pages.
        /// </summary>
        private void BExclusive_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://valretor.example/music/");
        }

        /// <summary>
        /// Radio volume slider, kept in step with TVolume. Moving it from 0.3 to 0.5 first applies
        /// TVolume's old 0.3, then copying 0.5 into TVolume raises TVolume_ValueChanged, which
        /// applies 0.5 and writes 0.5 back here; an unchanged value raises no event, so the pair
        /// stops there.
        /// </summary>
        private void RVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (rPlay == "pause")
            {
                Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, 0);
            }
            else
            {
                Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
            }
            TVolume.Value = RVolume.Value;
        }

        private void BRemix_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://valretor.example/remixes/");
        }

        private void BStar_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://valretor.example/starship/");
        }

        private void BMix_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://valretor.example/mixes/");
        }

        private void BVideo_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://valretor.example/video/");
        }

        /// <summary>
        /// Starts a window drag on any left press that reaches the window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Close goes through Window_Closing, which hides the window instead while it is in the
        /// normal state.
        /// </summary>
        private void BClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Click on a playlist row: the column at display index 4 toggles that row's favourite
        /// flag, and any other column plays the row and switches to the player tab.
        /// </summary>
        private void GPlaylist_GotMouseCapture(object sender, MouseEventArgs e)
        {
            // Saved so the selection can be restored at the end, after the favourite branch's
            // rebuild has cleared the collection.
            int i = GPlaylist.SelectedIndex;
            DataGridCellInfo dataGridCellInfo = GPlaylist.CurrentCell;
            if (dataGridCellInfo.IsValid)
            {
                if (GPlaylist.CurrentColumn.DisplayIndex != 4)
                {
                    // Plays the clicked row: the channel is freed and the list set to the
                    // playlist, then Track and BPlay_Click run as in BNext_Click.
                    Bass.BASS_ChannelStop(stream);
                    Bass.BASS_StreamFree(stream);
                    timer.Stop();
                    listStat = "playlist";
                    Track();
                    BPlay_Click(sender, e);
                    Tab.SelectedIndex = 0;
                }
                else
                {
                    XmlDocument XMLFS = new XmlDocument();
                    XMLFS.Load("Data/Favorite.xml");
                    XmlNodeList nodesFS = XMLFS.DocumentElement.ChildNodes;
                    // Toggles the clicked row, which need not be the current track; its index in
                    // the collection is also its entry index in favorite.xml.
                    Item item = (Item)GPlaylist.SelectedItem;
                    int i1 = 0;
                    for (int n = 0; n < collection.Count; n++)
                    {
                        if (collection[n].id == item.id)
                        {
                            i1 = n;
                            break;
                        }
                    }
                    if (item.favorite == "Images/Favorite1.png")
                    {
                        collection[i1].favorite = "Images/Favorite3.png";
                        nodesFS[i1].Attributes["fav"].Value = "true";
                        IFavAdd.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Favorite add2.png"));
                    }
                    else
                    {
                        collection[i1].favorite = "Images/Favorite1.png";
                        nodesFS[i1].Attributes["fav"].Value = "false";
                        IFavAdd.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Favorite add1.png"));
                    }
                    XMLFS.Save("Data/Favorite.xml");
                    Playlist_Update();
                }
            }
            // Resetting the current cell means a later capture acts only if a new click sets a
            // cell again.
            GPlaylist.CurrentCell = new DataGridCellInfo();
            GPlaylist.SelectedIndex = i;
        }

        /// <summary>
        /// Click on a favourites row: column 4 removes the favourite, and other columns play the
        /// row from the favourites list.
        /// </summary>
        private void GFavorite_GotMouseCapture(object sender, MouseEventArgs e)
        {
            DataGridCellInfo dataGridCellInfo = GFavorite.CurrentCell;
            if (dataGridCellInfo.IsValid)
            {
                if (GFavorite.CurrentColumn.DisplayIndex != 4)
                {
                    Bass.BASS_ChannelStop(stream);
                    Bass.BASS_StreamFree(stream);
                    timer.Stop();
                    listStat = "favorite";
                    Track();
                    BPlay_Click(sender, e);
                    Tab.SelectedIndex = 0;
                }
                else
                {
                    XmlDocument XMLFS = new XmlDocument();
                    XMLFS.Load("Data/Favorite.xml");
                    XmlNodeList nodesFS = XMLFS.DocumentElement.ChildNodes;
                    Item item = (Item)GFavorite.SelectedItem;
                    int i1 = 0;
                    // The row is located in the playlist collection, not in the favourites,
                    // because favorite.xml is indexed by playlist position.
                    for (int n = 0; n < collection.Count; n++)
                    {
                        if (collection[n].id == item.id)
                        {
                            i1 = n;
                            break;
                        }
                    }
                    collection[i1].favorite = "Images/Favorite1.png";
                    nodesFS[i1].Attributes["fav"].Value = "false";
                    // The player's button icon changes only when the removed row is the track now
                    // loaded.
                    if (item.id == id)
                        IFavAdd.Source = new BitmapImage(new Uri("pack://application:,,,/ValreTor.WPF;component/Images/Favorite add1.png"));
                    XMLFS.Save("Data/Favorite.xml");
                    Playlist_Update();
                }
            }
            GFavorite.CurrentCell = new DataGridCellInfo();
        }

        /// <summary>
        /// Banner click: opens the url of the current hour's entry in ads.xml, the same entry
        /// TimerO_event took the picture from.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            XmlDocument XMLads = new XmlDocument();
            XMLads.Load("Data/ads.xml");
            XmlNodeList nodes = XMLads.DocumentElement.ChildNodes;
            OpenLink(nodes[DateTime.Now.Hour].Attributes["url"].Value);
        }

        private void BService_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://valretor.example/services/");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close in the normal state becomes a hide, undone by myNotif_TrayMouseDoubleClick;
            // MenuItem_Click minimizes first so that its Close goes through and the window really
            // closes.
            if (WindowState == WindowState.Normal)
            {
                e.Cancel = true;
                WindowState = WindowState.Minimized;
                Hide();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
            Close();
        }

        /// <summary>
        /// Brings the hidden window back and restores its normal state.
        /// </summary>
        private void myNotif_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            Show();
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Player volume slider, the mirror of RVolume_ValueChanged; both write to stream, so one
        /// value governs whichever side holds the channel.
        /// </summary>
        private void TVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (rPlay == "pause")
            {
                Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, 0);
            }
            else
            {
                Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, Convert.ToSingle(TVolume.Value));
            }
            RVolume.Value = TVolume.Value;
        }

        /// <summary>
        /// Tag "1" stops Timer_event from moving the slider while it is being dragged.
        /// </summary>
        private void STrack_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            STrack.Tag = "1";
        }

        /// <summary>
        /// On release the channel jumps to the slider's byte position, and Timer_event takes over
        /// the slider again.
        /// </summary>
        private void STrack_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Bass.BASS_ChannelSetPosition(stream, (long)STrack.Value, BASSMode.BASS_POS_BYTES);
            STrack.Tag = "0";
        }

        /// <summary>
        /// Share buttons: each opens a social service's share address for the site through the
        /// shell.
        /// </summary>
        private void BVk_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://vk.com/share.php?url=https://www.valretor.example/&title=Авторская музыка на ValreTor&utm_source=share2");
        }

        private void BFb_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.facebook.com/sharer.php?src=sp&u=https://www.valretor.example/&title=Авторская музыка на ValreTor&utm_source=share2");
        }

        private void BOk_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://connect.ok.ru/offer?url=https://www.valretor.example/&title=Авторская музыка на ValreTor&utm_source=share2");
        }

        private void BVb_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("viber://forward?text=Авторская музыка на ValreTor https://www.valretor.example/&utm_source=share2");
        }

        private void Bwp_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://api.whatsapp.com/send?text=Авторская музыка на ValreTor https://www.valretor.example/&utm_source=share2");
        }

        private void BTw_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://twitter.com/intent/tweet?text=Авторская музыка на ValreTor&url=https://www.valretor.example/&utm_source=share2");
        }

        /// <summary>
        /// Row model for both grids, filled by Playlist_Update from playlist.xml. song is the
        /// stream address BPlay_Click opens, favorite is the icon path that also serves as the
        /// favourite flag, album carries the genre attribute, and img and link are the cover and
        /// page addresses.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Taken from the entry's id attribute; the handlers use it to find the current track
            /// again after a rebuild.
            /// </summary>
            public int id { get; set; }

            public string track { get; set; }

            public string artist { get; set; }

            public string date { get; set; }

            public string song { get; set; }

            public string favorite { get; set; }

            public string link { get; set; }

            public string img { get; set; }

            public string album { get; set; }
        }
    }
}
