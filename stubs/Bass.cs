// Stand-in for the Bass.Net wrapper of the native BASS audio library, which no registry here serves.
// It plays no sound: it keeps each stream's state so that the player and the radio run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace Un4seen.Bass
{
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_UNICODE = 1
    }

    public enum BASSMode
    {
        BASS_POS_BYTES = 0
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED = 0,
        BASS_ACTIVE_PLAYING = 1,
        BASS_ACTIVE_PAUSED = 2
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_VOL = 0
    }

    /// <summary>
    /// Streams by handle. A playing stream's position grows with the time at the rate that
    /// BASS_Init asks for, in 16-bit stereo, up to its length.
    /// </summary>
    public static class Bass
    {
        private class Channel
        {
            public long Length, Position;
            public float Volume = 1;
            public BASSActive State;
            public Stopwatch Clock = new Stopwatch();

            public long CurrentPosition(long bytesPerSecond)
            {
                long position = Position + Clock.ElapsedMilliseconds * bytesPerSecond / 1000;
                return Length >= 0 ? Math.Min(position, Length) : position;
            }
        }

        private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private static long bytesPerSecond = 44100 * 4;
        private static int lastHandle;

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            bytesPerSecond = freq * 4L;
            return true;
        }

        /// <summary>
        /// Opens the address and takes the length it reports, -1 where it reports none. Returns 0
        /// when the address can't be opened.
        /// </summary>
        public static int BASS_StreamCreateURL(string url, int offset, BASSFlag flags, Delegate proc, IntPtr user)
        {
            long length;
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 10000;
                using (WebResponse response = request.GetResponse())
                {
                    length = response.ContentLength;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            lock (channels)
            {
                channels[++lastHandle] = new Channel { Length = length };
                return lastHandle;
            }
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            Channel channel = Find(handle);
            if (channel == null)
                return false;
            if (restart)
            {
                channel.Position = 0;
                channel.Clock.Reset();
            }
            channel.State = BASSActive.BASS_ACTIVE_PLAYING;
            channel.Clock.Start();
            return true;
        }

        public static bool BASS_ChannelPause(int handle)
        {
            return Halt(handle, BASSActive.BASS_ACTIVE_PAUSED);
        }

        public static bool BASS_ChannelStop(int handle)
        {
            return Halt(handle, BASSActive.BASS_ACTIVE_STOPPED);
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (channels)
                return channels.Remove(handle);
        }

        /// <summary>
        /// An unknown or freed handle reads stopped.
        /// </summary>
        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            Channel channel = Find(handle);
            return channel == null ? BASSActive.BASS_ACTIVE_STOPPED : channel.State;
        }

        public static long BASS_ChannelGetPosition(int handle, BASSMode mode)
        {
            Channel channel = Find(handle);
            return channel == null ? -1 : channel.CurrentPosition(bytesPerSecond);
        }

        public static long BASS_ChannelGetLength(int handle, BASSMode mode)
        {
            Channel channel = Find(handle);
            return channel == null ? -1 : channel.Length;
        }

        public static bool BASS_ChannelSetPosition(int handle, long pos, BASSMode mode)
        {
            Channel channel = Find(handle);
            if (channel == null || pos < 0 || (channel.Length >= 0 && pos > channel.Length))
                return false;
            channel.Position = pos;
            channel.Clock.Reset();
            if (channel.State == BASSActive.BASS_ACTIVE_PLAYING)
                channel.Clock.Start();
            return true;
        }

        /// <summary>
        /// Returns -1 for an unknown handle.
        /// </summary>
        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            return Find(handle) == null ? -1 : (double)pos / bytesPerSecond;
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            Channel channel = Find(handle);
            if (channel == null)
                return false;
            channel.Volume = value;
            return true;
        }

        private static Channel Find(int handle)
        {
            lock (channels)
            {
                channels.TryGetValue(handle, out Channel channel);
                return channel;
            }
        }

        /// <summary>
        /// Keeps the position reached and leaves the stream in the given state.
        /// </summary>
        private static bool Halt(int handle, BASSActive state)
        {
            Channel channel = Find(handle);
            if (channel == null)
                return false;
            channel.Position = channel.CurrentPosition(bytesPerSecond);
            channel.Clock.Reset();
            channel.State = state;
            return true;
        }
    }
}
