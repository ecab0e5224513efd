/// <summary>
/// A generic chat message is a container for all chat messages.
/// </summary>

namespace TalreRia {
  using System;
  using System.Collections.Generic;
  using UnityEngine;

  /// <summary>
  /// Missing JSON keys leave zero, an empty string, or null for messageParams.
  /// </summary>
  public class ChatMsg : IComparable<ChatMsg> {
    public long destinationDbid;
    public long sourceDbid;
    public string sourceName;
    public long severity;
    public string chatType;
    public string message;
    public string[] messageParams;
    public long timeSent;
    public long timeReceived;

    public ChatMsg(long timeReceived, string pubnubJson) {
      // The payload is URL-unescaped before parsing. If it is not a JSON object, an error is
      // logged and every field keeps its default, including timeReceived.
      string msgParams = WWW.UnEscapeURL(pubnubJson);
      IDictionary<string,object> dict = MiniJSON.Json.Deserialize(msgParams) as IDictionary<string,object>;
      if (dict == null) {
        Debug.LogError("ChatMsg: ERROR deserializing json");
        return;
      }

      InitContents(timeReceived, dict);
    }

    public ChatMsg(long timeReceived, IDictionary<string,object> dict) {
      InitContents(timeReceived, dict);
    }

    private void InitContents(long timeReceived, IDictionary<string,object> dict) {
      this.timeReceived = timeReceived;

      object value;
      if (dict.TryGetValue("destinationDbid", out value)) {
        // Numeric fields are unboxed with (long), so they must arrive boxed as long; any other
        // boxed type throws InvalidCastException.
        this.destinationDbid = (long) value;
      } else {
        destinationDbid = 0;
      }

      if (dict.TryGetValue("sourceDbid", out value)) {
        this.sourceDbid = (long) value;
      } else {
        sourceDbid = 0;
      }

      if (dict.TryGetValue("sourceName", out value)) {
        this.sourceName = (string) value;
      } else {
        sourceName = string.Empty;
      }

      if (dict.TryGetValue("severity", out value)) {
        this.severity = (long) value;
      } else {
        severity = 0;
      }

      if (dict.TryGetValue("chatType", out value)) {
        this.chatType = (string) value;
      } else {
        chatType = string.Empty;
      }

      if (dict.TryGetValue("message", out value)) {
        this.message = (string) value;
      } else {
        message = string.Empty;
      }

      if (dict.TryGetValue("messageParams", out value)) {
        // Each parameter is stored as its ToString text.
        List<object> msgList = (List<object>)value;
        var strMsgList = new List<string>();
        for (int i = 0; i < msgList.Count; ++i) {
          strMsgList.Add(msgList[i].ToString());
        }
        messageParams = strMsgList.ToArray();
      } else {
        messageParams = null;
      }

      if (dict.TryGetValue("timeSent",out value)) {
        timeSent = (long)value;
      } else {
        timeSent = 0;
      }
    }

    public string TimeReceivedStr() {
      // timeReceived is read as DateTime ticks and shown as a local short time.
      DateTime dt = new DateTime(timeReceived);
      return dt.ToLocalTime().ToShortTimeString();
    }

    /// <summary>
    /// Prefers display_name from the first parameter when that parameter parses as a JSON object
    /// holding the key; otherwise falls back to sourceName.
    /// </summary>
    public string DisplayName() {
      if (messageParams != null && messageParams.Length > 0) {
        IDictionary<string,object> dict = MiniJSON.Json.Deserialize(messageParams[0]) as IDictionary<string,object>;
        object value;
        if (dict != null && dict.TryGetValue("display_name", out value)) {
          return (string) value;
        }
      }
      return sourceName;;
    }

    public bool Older(ChatMsg otherMsg) {
      return (this.timeSent < otherMsg.timeSent);
    }

    /// <summary>
    /// Orders newer messages first: a smaller timeSent returns 1, so timeSent 5 against 8 gives 1,
    /// and 8 against 5 gives -1. Equal times fall back to sourceDbid, then message, then chatType,
    /// and 0 means all four match.
    /// </summary>
    public int CompareTo(ChatMsg otherMsg){
      if (Older(otherMsg)) {
        return 1;
      } else if (this.timeSent > otherMsg.timeSent) {
        return -1;
      }

      // Compare rest of the object to try to find differences
      if (this.sourceDbid != otherMsg.sourceDbid) {
        return this.sourceDbid.CompareTo(otherMsg.sourceDbid);
      }
      if (this.message != otherMsg.message) {
        return this.message.CompareTo(otherMsg.message);
      }
      if (this.chatType != otherMsg.chatType) {
        return this.chatType.CompareTo(otherMsg.chatType);
      }
      return 0; // Everything is the same, don't display
    }
  }
}
