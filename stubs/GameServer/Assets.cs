// Stand-in for the game server: the asset server: a bundle manifest (JSON) and a small placeholder body for each bundle,
// and the files the client reads at launch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The client asks for {asset_server}bundles/{platform}/{client version}/{bundle version}/{variant}/{name}. The
    /// bundle named like the variant (hd) is the manifest: {"bundles": {"name": {"hash": "32 hex digits", "deps": []}}},
    /// listing the bundles the game loads (config.json's "_bundles", language_xx for "_languages", the icons' sprite
    /// atlases, and map_X_Y for each region of "_map_regions"). Any listed bundle is served as a short text body.
    /// </summary>
    public static class Assets
    {
        public static void Register(Router r)
        {
            r.Add("assets", "GET", "bundles/{platform}/{client}/{version}/{variant}/{name}", Bundle, false);
            r.Add("assets", "GET", "launch/{name}", Launch, false);
        }

        /// <summary>
        /// GET launch/{name}: a file of Data/launch as it is at the time of asking, where the launch_message_url and
        /// asset_version_url settings point: {game_name}-status-message.txt (the launch message), minimum_version.txt
        /// and {platform folder}_{client version}.txt (the asset bundle version).
        /// </summary>
        static void Launch(Call c)
        {
            string path = Path.Combine(c.Store.DataDir, "launch", c.Segments["name"]);
            if (!File.Exists(path))
            {
                throw Call.Fail(404, 404, "no file " + c.Segments["name"]);
            }
            c.Reply.Bytes = File.ReadAllBytes(path);
            c.Reply.ContentType = "text/plain";
        }

        static string Hash(string name)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(name))).ToLowerInvariant();
        }

        static JsonObject Manifest(Store store)
        {
            lock (store.Config)
            {
                if (store.Manifest != null)
                {
                    return store.Manifest;
                }
                var names = new List<string>();
                foreach (JsonNode name in Js.Arr(store.Config, "_bundles"))
                {
                    names.Add(name.GetValue<string>());
                }
                foreach (JsonNode language in Js.Arr(store.Config, "_languages"))
                {
                    names.Add("language_" + language.GetValue<string>());
                }
                // The sprite atlases that the game's icons name, in its data and in its code.
                names.AddRange(new[] { "ui_building_atlas_info", "ui_resource_atlas_info", "ui_item_atlas_info",
                    "ui_portrait_atlas_info", "ui_talent_atlas_info", "ui_buff_atlas_info", "ui_mail_atlas_info",
                    "ui_avatar_atlas_info", "s3_msdf_icons_info", "s3_msdf_classicons_info", "s3_msdf_consumables_info",
                    "s3_resources_info" });
                JsonObject regions = Js.Obj(store.Config, "_map_regions");
                for (int x = 0; x < Js.Int(regions, "x"); x++)
                {
                    for (int y = 0; y < Js.Int(regions, "y"); y++)
                    {
                        names.Add("map_" + x + "_" + y);
                    }
                }
                var bundles = new JsonObject();
                foreach (string name in names)
                {
                    bundles[name] = new JsonObject { ["hash"] = Hash(name), ["deps"] = new JsonArray() };
                }
                store.Manifest = new JsonObject { ["bundles"] = bundles };
                return store.Manifest;
            }
        }

        static void Bundle(Call c)
        {
            string name = c.Segments["name"];
            JsonObject bundles = Js.Obj(Manifest(c.Store), "bundles");
            if (name == c.Segments["variant"])
            {
                c.Reply.Bytes = Encoding.UTF8.GetBytes(Js.Text(Manifest(c.Store)));
                return;
            }
            if (!bundles.ContainsKey(name))
            {
                throw Call.Fail(404, 404, "no bundle " + name);
            }
            c.Reply.Bytes = Encoding.UTF8.GetBytes("bundle " + name + " " + Hash(name));
            c.Reply.ContentType = "application/octet-stream";
        }
    }
}
