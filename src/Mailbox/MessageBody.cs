/*
 * Turns a message's raw body text into a displayable body. Factory parses the text as JSON and
 * picks a report class, first from the body's report_type field and otherwise from the message
 * category string. It then fills a JsonBody wrapping that report from the same parsed dictionary.
 * Any text that yields no dictionary or no known report stays a SimpleTextBody holding the raw
 * string. The virtual members give UI code one surface for icon, header, toast text and prefab,
 * whatever the body kind.
 */
using System;
using System.Collections.Generic;
using ServerData.Items;
using ServerData.GameData;
using SmallerJSON;
using static JsonSerializable;


namespace Mailbox
{
	public class MessageBody 
	{
        public static MessageBody Factory(string category, string bodyText)
        {
            MessageBody ret = null;

            Object body = Json.Deserialize(bodyText);
            // A body that does not parse to a JSON object leaves dict null and ends as plain text.
            var dict = body as IDictionary<string, object>;

            if (dict != null)
            {
                BaseReport report = null;
                object tmp;

                if (dict.TryGetValue("report_type", out tmp) == true)
                {
                    // Enum.Parse ignores case here; a report_type that names no BodyType member
                    // leaves the type null so the category is used instead.
                    BodyType? type = null;
                    try
                    {
                        type = (BodyType)Enum.Parse(typeof(BodyType), (String)tmp, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                    // A null or unlisted type matches no case, so report stays null and the
                    // category switch below decides.
                    switch (type)
                    {
                    case BodyType.Battle:
                        report = new BattleReport();
                        break;
                    case BodyType.Resource:
                        report = new ScavengeReport();
                        break;
                    case BodyType.Scouting:
                        report = new ScoutReport();
                        break;
                    case BodyType.Mission:
                        report = new MissionReport();
                        break;
                    case BodyType.Obituary:
                        report = new ObituaryReport();
                        break;
                    case BodyType.Receipt:
                        report = new OfferReceiptReport();
                        break;

                    }
                }

                // The category fallback runs only when report_type was missing or unmatched. For
                // example, category "GAME.SCOUT_REPORT" with no report_type gives a ScoutReport.
                if (report == null)
                {
                    switch (category)
                    {
                    case "GAME.BATTLE_REPORT":
                        report = new BattleReport();
                        break;
                    case "GAME.SCAVENGE_REPORT":
                        report = new ScavengeReport();
                        break;
                    case "GAME.SCOUT_REPORT":
                        report = new ScoutReport();
                        break;
                    case "GAME.MISSION_REPORT":
                        report = new MissionReport();
                        break;
                    case "GAME.OBITUARY_REPORT":
                        report = new ObituaryReport();
                        break;
                    case "GAME.OFFER_RECEIPT":
                        report = new OfferReceiptReport();
                        break;

                    }
                }

                if (report != null)
                {
                    ret = new JsonBody(report);
                    // kReplace is passed so that lists in the report are taken from this
                    // dictionary in full.
                    JsonSerializable.Deserialize(ret as JsonBody, dict, JsonSerializable.ListMode.kReplace);
                }
            }

            if (ret == null)
            {
                // Non-JSON text, or JSON that names no known report, is kept verbatim.
                ret = new SimpleTextBody(bodyText);
            }

            return ret;
        }

        /// <summary>
        /// These defaults are what a SimpleTextBody shows: no icon, empty text, a null header and
        /// the simple-text prefab.
        /// </summary>
        public virtual ImageRef icon { get { return null; } }
        public override string ToString() { return string.Empty; }
        public virtual string ToToast() { return string.Empty; }
        public virtual string HeaderText { get { return null; } }
        public virtual PrefabKey PrefabKey { get { return PrefabKey.SimpleText; } }
	}

    public class SimpleTextBody : MessageBody
    {
        public string body;

        public SimpleTextBody(string bodyText)
        {
            body = bodyText;
        }

        public override string ToString() { return body; }
        /// <summary>
        /// A null toast makes MessageDetails.ShowToast fall back to the message subject.
        /// </summary>
        public override string ToToast() { return null; }
    }

    public class JsonBody : MessageBody, ISerializable
    {
        public int version;
        public BaseReport report;

        public JsonBody(BaseReport report)
        {
            this.report = report;
        }

        #region ISerializable

        public virtual void Serialize(IStreamSerializer s)
        {
            s.Serialize("version", ref version);
            // The report writes its fields through the same serializer beside version, not under a
            // nested key.
            report.Serialize(s);
        }

        #endregion

        /// <summary>
        /// Each display member forwards to the wrapped report, which is never null when built
        /// through Factory.
        /// </summary>
        public override ImageRef icon { get { return report.icon; } }
        public override string ToToast() { return report.ToToast; }
        public override string HeaderText { get { return report.HeaderText; } }
        public override PrefabKey PrefabKey { get { return report.PrefabKey; } }
    }
}
