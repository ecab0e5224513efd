using UnityEngine;

/// <summary>
/// Requests related to the MailItem.
/// </summary>
internal static class MailboxMessages
{
  /// <summary>
  /// Refresh all mailbox counts. Call this after getting certificate.
  /// </summary>
  public static void RefreshCounts()
  {
    // The success handler does nothing; a failure is only logged.
    NetMsg.SendAndGetLast("mailbox/count", false, response => {}, 
      response => Debug.LogError("Warning: Failed to refresh mailbox counts: " + response.rawRequest.error));
  }
  
  /// <summary>
  /// Gets a list of mail in a given type, sorted by descending time.
  /// 
  /// Success:
  ///   mails [List of MessageData]: List of Mail Items.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  ///   134: Invalid type supplied.
  ///   135: Invalid mail symbol supplied.
  /// 
  /// Params
  /// t [type symbol]: (optional) Only return messages in this category.
  /// r [reason]: (optional) Only return messages with this reason. 
  /// s [mail_id]: Starting id of the mail.
  /// m [int]: How many items to return.
  /// </summary>
  public static void List(string cType, string cReason, long startId, int max, 
    NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
    // Every filter is always sent, so a null type or reason is passed straight to NetMsg.
    NetMsg.Send("mailbox", false, success, error, 
      "s", startId.ToString(), "m", max.ToString(), "t",  cType, "r", cReason, "body", "false");
  }

    /// <summary>
    /// Gets a list of mail in a given type, sorted by descending time. This will have the message "body" data included.
    /// </summary>
  public static void ListWithBody(string cType, string cReason, long startId, int max, 
      NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // Same as List except "body" is "true".
        NetMsg.Send("mailbox", false, success, error,
          "s", startId.ToString(), "m", max.ToString(), "t", cType, "r", cReason, "body", "true");
    }

    /// <summary>
    /// Gets a list of mail in a given type, sorted by descending time. This will have the message "body" data included.
    /// </summary>
    public static void ListWithBodySerialized(string cType, string cReason, long startId, int max, 
        ref int? serializedId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
      NetMsg.Builder builder =  NetMsg.Get("mailbox")
        .OnSuccess(success)
        .OnError(error)
        .Param("s", startId)
        .Param("m", max)
        .Param("t", cType)
        .Param("r", cReason)
        .Param("body", "true");

        // Reuses the caller's serial counter when there is one, so repeat calls share a serial.
        if (serializedId.HasValue) {
          builder.SerialCounter(serializedId.Value);
        }

        var msg = builder.SendSerialized();
        // Hands the counter back through the ref so the next call can pass it in.
        serializedId = msg.serialCounter;
    }


  /// <summary>
  /// Gets a single mail item including body.
  /// 
  /// Success:
  ///   mail [MessageData]: Mail item with full body.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  ///   135: Invalid mail id.
  /// 
  /// Params
  /// msg_id: [mail_id]: A valid mail id.
  /// </summary>
  public static void Get(long msgId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
    // The id is part of the path rather than a parameter.
    NetMsg.Send("mailbox/" + msgId, false, success, error);
  }
  
  /// <summary>
  /// Marks a mail item as read.
  /// 
  /// Success:
  ///   empty string.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  ///   135: Bad mail id provided.
  /// 
  /// Params
  /// category [mail_type]: A valid type for mail items e.g. survivor_returns.
  /// id [mail_id]: Key of message to mark as read.
  /// ids [list of mail_ids]: list of ids to mark as read
  /// </summary>
  public static void MarkAsRead(int category, long msgId, System.Collections.Generic.IList<long> msgIds = null, NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null)
  {
    NetMsg.Builder builder = NetMsg.Post("mailbox/mark_as_read")
        .OnSuccess(success)
        .OnError(error)
        .Param("category", category)
        .Param("id", msgId);
    // The single id is always sent; the id list is only added when one is given.
    if (msgIds != null) {
      builder.ArrayParam("ids", msgIds);
    }
    builder.Send();
  }

  /// <summary>
  /// Deletes a mail item.
  /// 
  /// Success:
  ///   empty string.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  ///   135: Bad mail id provided.
  /// 
  /// Params
  /// category [mail_type]: A valid type for mail items e.g. survivor_returns.
  /// id [mail_id]: Key of message to delete.
  /// ids [list of mail_ids]: The list of messages ids to delete. if this parameter is present the id parameter is ignored
  /// </summary>
  public static void Delete(int category, long msgId, System.Collections.Generic.IList<long> msgIds = null, NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null)
  {
    NetMsg.Builder builder = NetMsg.Post("mailbox/delete")
        .OnSuccess(success)
        .OnError(error)
        .Param("category", category)
        .Param("id", msgId);
    // Per the summary, when ids are present the server ignores id, but id is still sent.
    if (msgIds != null) {
      builder.ArrayParam("ids", msgIds);
    }
    builder.Send();
  }

    /// <summary>
    /// Accepts all the attachments on a mail
    /// </summary>
    /// <param name="msgId"></param>
    /// <param name="success"></param>
    /// <param name="error"></param>
    public static void AcceptAllAttachments(long msgId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // Without an attachment id every attachment on the mail is accepted.
        NetMsg.Post("mailbox/accept_attachment")
            .OnSuccess(success)
            .OnError(error)
            .Param("mail_id", msgId.ToString())
            .Send();
    }

    public static void AcceptAttachment(long msgId, long attachmentId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("mailbox/accept_attachment")
            .OnSuccess(success)
            .OnError(error)
            .Param("mail_id", msgId.ToString())
            .Param("attachment_id", attachmentId.ToString())
            .Send();
    }
}
