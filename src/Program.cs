/*
 * Prepares a separate musicplayer program and feeds it song lists. It makes sure the volume and
 * current-song config files exist. When given arguments, it pings a server (a built-in address or
 * the contents of server.txt) and acts on the first argument. "playlist" fetches playlist JSON
 * from port 3000 and overwrites playlistname.txt and playlistid.txt with parallel
 * newline-separated lists; "song" appends one song to those lists, and "start" clears the current
 * song id. Afterwards, if playlistname.txt exists and no musicplayer process is running, the
 * player is launched, so files under the config folder are what the two programs share.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using System.Net;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace json接收和解析
{
    class Program
    {
        /// <summary>
        /// Raw body of the last HTTP GET; an empty string is treated as a wrong playlist or song
        /// address.
        /// </summary>
        private static string WebcodeJson;
        /// <summary>
        /// Matches of the pattern from regex.txt, where group 1 is read as a name and group 2 as an
        /// id.
        /// </summary>
        private static MatchCollection song;
        /// <summary>
        /// Newline-joined names kept in step with id, so line n of each list describes the same
        /// entry.
        /// </summary>
        private static string name;
        private static string id;
        static void Main(string[] args)
        {
            // Paths join the base directory with backslash segments; File.WriteAllText does not
            // create folders, so musicplayer\config must already exist.
            string path1 = AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\volume.txt";
            if (!File.Exists(path1))
            {
                // Written only when missing, so a stored volume is never reset to the default of
                // 100.
                File.WriteAllText(path1, "100");
            }
            string path2 = AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\currentsongid.txt";
            if (!File.Exists(path2))
            {
                File.WriteAllText(path2, "");
            }
            // With no arguments the program stops after creating the two default files.
            if (args.Length != 0)
            {
                string server = "203.0.113.10";
                string path3 = AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\server.txt";
                if (File.Exists(path3))
                {
                    // Trim removes a trailing newline or spaces left in server.txt, which would
                    // otherwise become part of the ping target and URLs.
                    server = File.ReadAllText(path3).Trim();
                }
                // One ping with a 1-second timeout gates all network work; it tests ICMP
                // reachability, not the HTTP service on port 3000.
                if (PingIp(server) == true)
                {
                    Console.WriteLine("正在连接服务器");
                    if (args[0] == "playlist")
                    {
                        try
                        {
                            Console.WriteLine("正在连接歌单网址");
                            // args[1] is appended to the query string as-is as the playlist id.
                            WebcodeJson = HttpUtils.Get("http://" + server + ":3000/playlist/detail?id=" + args[1]);
                            if (WebcodeJson == "")
                            {
                                Console.WriteLine("歌单地址错误");
                                System.Threading.Thread.Sleep(3000);
                            }
                            else
                            {
                                Console.WriteLine("正在获取歌单信息");
                                // The pattern is read from regex.txt on every run, so extraction
                                // can change without rebuilding, but it must define at least two
                                // capture groups.
                                song = Regex.Matches(WebcodeJson,File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\regex.txt"));
                                // Example: matches (A,1) and (B,2) give name "A\nB" and id "1\n2";
                                // the first match starts the strings so there is no leading
                                // newline.
                                for (int count = 0; count < song.Count; count++)
                                {
                                    if (count == 0)
                                    {
                                        name = song[count].Groups[1].Value;
                                        id = song[count].Groups[2].Value;
                                    }
                                    else
                                    {
                                        name = name + "\n" + song[count].Groups[1].Value;
                                        id = id + "\n" + song[count].Groups[2].Value;
                                    }
                                }
                                // Encoding.Default here matches the reads in the song branch, so
                                // the lists round-trip with the same encoding.
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistname.txt", name, Encoding.Default);
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistid.txt", id, Encoding.Default);
                                // An empty renovate.txt is written only after both lists are
                                // saved.
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\renovate.txt", "", Encoding.Default);
                                System.Threading.Thread.Sleep(3000);
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures in the fetch, the regex file read or the writes are
                            // printed, and the pause keeps the message on screen.
                            Console.WriteLine(e);
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                    else if (args[0] == "song")
                    {
                        Console.WriteLine("正在连接歌曲网址");
                        // Existing lists are loaded so the new song is appended instead of
                        // replacing them; if the file is absent, name and id keep whatever value
                        // they had, null on a fresh run.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistname.txt"))
                        {
                            name = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistname.txt", Encoding.Default);
                            id = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistid.txt", Encoding.Default);
                        }
                        WebcodeJson = HttpUtils.Get("http://" + server + ":3000/song/detail?ids=" + args[1]);
                        if (WebcodeJson == "")
                        {
                            Console.WriteLine("歌曲地址错误");
                            System.Threading.Thread.Sleep(3000);
                        }
                        else
                        {
                            Console.WriteLine("正在获取歌曲信息");
                            song = Regex.Matches(WebcodeJson, File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\regex.txt"));
                            // Example: stored names "A\nB" plus song C give "A\nB\nC", while an
                            // empty or missing list gives just "C" with no blank first line.
                            if (string.IsNullOrEmpty(name))
                            {
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistname.txt", song[0].Groups[1].Value, Encoding.Default);
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistid.txt", song[0].Groups[2].Value, Encoding.Default);
                            }
                            else
                            {
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistname.txt", name + "\n" + song[0].Groups[1].Value, Encoding.Default);
                                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistid.txt", id + "\n" + song[0].Groups[2].Value, Encoding.Default);
                            }
                            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\renovate.txt", "", Encoding.Default);
                        }
                    }
                    else if (args[0] == "start")
                    {
                        // Clearing the current song id happens before the player is launched, so a
                        // newly started player finds it empty.
                        File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\currentsongid.txt", "");
                        Process[] p = Process.GetProcessesByName("musicplayer");
                        if (p.Length == 0)
                        {
                            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\musicplayer.exe");
                        }
                    }
                    // This runs after every command, including start; a player launched just above
                    // is normally found running here, so it is not started twice, and start.txt is
                    // written only when the launch happens in this block.
                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\config\\playlistname.txt"))
                    {
                        Process[] p = Process.GetProcessesByName("musicplayer");
                        if (p.Length == 0)
                        {
                            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\musicplayer.exe");
                            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\musicplayer\\start.txt", "0");
                        }
                    }
                }
                else
                {
                    Console.WriteLine("惊了,没连上服务器，去找作者吧");
                    System.Threading.Thread.Sleep(3000);
                }
            }
        }
        /// <summary>
        /// Returns true only for a Success reply within 1000 ms; a bad address or any other
        /// exception from Send yields false.
        /// </summary>
        private static bool PingIp(string strIP)
        {
            bool m_Flag = false;
            try
            {
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                System.Net.NetworkInformation.PingReply pr = ping.Send(strIP, 1000);
                if (pr.Status == IPStatus.Success)
                    m_Flag = true;
            }
            catch (System.Exception)
            {
                m_Flag = false;
            }
            return m_Flag;
        }
        public class HttpUtils
        {
            /// <summary>
            /// Sends a GET with no proxy and no keep-alive, decompresses gzip, and reads the whole
            /// body as UTF-8. GetResponse throws WebException for error status codes, so an empty
            /// result here means the server sent an empty body.
            /// </summary>
            public static string Get(string Url)
            {
                System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Proxy = null;
                request.KeepAlive = false;
                request.Method = "GET";
                request.ContentType = "application/json; charset=UTF-8";
                request.AutomaticDecompression = DecompressionMethods.GZip;
                System.Net.HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
                string retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();

                if (response != null)
                {
                    response.Close();
                }
                if (request != null)
                {
                    // Abort runs only after the body has been read and the response closed,
                    // releasing the connection.
                    request.Abort();
                }
                return retString;
            }
            /// <summary>
            /// Sends Data as a UTF-8 form body with the given Referer and returns the response text
            /// read as UTF-8.
            /// </summary>
            public static string Post(string Url, string Data, string Referer)
            {
                System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.Referer = Referer;
                byte[] byteArray = Encoding.UTF8.GetBytes(Data);
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count rather than the character count: "a=é" is
                // 3 characters but 4 bytes.
                request.ContentLength = byteArray.Length;
                Stream newStream = request.GetRequestStream();
                newStream.Write(byteArray, 0, byteArray.Length);
                HttpWebResponse res = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                string backstr = sr.ReadToEnd();
                sr.Close();
                // The request stream is closed only after the response body has been read.
                newStream.Close();
                if (res != null)
                {
                    res.Close();
                }
                if (request != null)
                {
                    request.Abort();
                }
                return backstr;
            }
        }
    }
}
