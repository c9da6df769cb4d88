// Stand-in for the RIL service, which can't be had here: a small HTTP server on 127.0.0.1 that
// answers POST /v2/auth, /v2/get and /v2/send. Users and their items come from a JSON data file,
// which is written back after each change.
// Usage: mono RilServer.exe PORT DATAFILE
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RilStandIn
{
	public class RilServer
	{
		private static String dataFile;
		private static JObject data;

		public static void Main(String[] args)
		{
			dataFile = args[1];
			data = JObject.Parse(File.ReadAllText(dataFile));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
			listener.Start();
			Console.WriteLine("RIL stand-in listening on http://127.0.0.1:" + args[0]);
			while (true){
				HttpListenerContext context = listener.GetContext();
				int status = 200;
				String answer;
				try{
					answer = answerRequest(context.Request, ref status);
				}catch (Exception e){
					status = 400;
					answer = e.Message;
				}
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				context.Response.StatusCode = status;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private static String answerRequest(HttpListenerRequest request, ref int status)
		{
			if (request.HttpMethod != "POST"){
				status = 405;
				return "Method not allowed";
			}
			Hashtable args = new Hashtable();
			String body = new StreamReader(request.InputStream).ReadToEnd();
			foreach (String pair in body.Split('&')){
				int idx = pair.IndexOf('=');
				if (idx > 0){
					args[pair.Substring(0, idx)] = WebUtility.UrlDecode(pair.Substring(idx + 1));
				}
			}

			// No apikey argument is checked here, while the RIL service turns away a request that
			// lacks one.
			JObject user = data["users"][(String)args["username"] ?? ""] as JObject;
			if (user == null || !((String)user["password"]).Equals(args["password"])){
				status = 401;
				return "Wrong user name or password";
			}

			JArray items = (JArray)user["items"];
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			switch (request.Url.AbsolutePath){
				case "/v2/auth":
					return "200 OK";
				case "/v2/send":
					bool changed = false;
					foreach (JProperty added in jsonArg(args, "new").Properties()){
						if (findItem(items, (String)added.Value["url"]) == null){
							JObject item = new JObject();
							item["item_id"] = newId(items);
							item["url"] = added.Value["url"];
							item["title"] = added.Value["title"];
							item["time_updated"] = now.ToString();
							item["tags"] = "";
							item["state"] = "0";
							items.Add(item);
							changed = true;
						}
					}
					foreach (JProperty read in jsonArg(args, "read").Properties()){
						JObject item = findItem(items, (String)read.Value["url"]);
						if (item != null && !"1".Equals((String)item["state"])){
							item["state"] = "1";
							item["time_updated"] = now.ToString();
							changed = true;
						}
					}
					if (changed){
						File.WriteAllText(dataFile, data.ToString(Formatting.Indented));
					}
					return "200 OK";
				case "/v2/get":
					long since = args["since"] == null ? 0 : Int64.Parse((String)args["since"]);
					JObject list = new JObject();
					foreach (JObject item in items){
						if (Int64.Parse((String)item["time_updated"]) >= since){
							list[(String)item["item_id"]] = item;
						}
					}
					JObject answer = new JObject();
					// The status is always 1 in this stub, while the RIL service answers 2 when
					// nothing changed since the given time.
					answer["status"] = 1;
					answer["since"] = now;
					answer["list"] = list;
					return answer.ToString(Formatting.None);
				default:
					status = 404;
					return "Not found";
			}
		}

		private static JObject jsonArg(Hashtable args, String key)
		{
			return args[key] == null ? new JObject() : JObject.Parse((String)args[key]);
		}

		private static JObject findItem(JArray items, String url)
		{
			foreach (JObject item in items){
				if (url.Equals((String)item["url"])){
					return item;
				}
			}
			return null;
		}

		private static String newId(JArray items)
		{
			long max = 0;
			foreach (JObject item in items){
				max = Math.Max(max, Int64.Parse((String)item["item_id"]));
			}
			return (max + 1).ToString();
		}
	}
}
