/*
 * Enums, two data records and the request and reply classes are all protobuf-net contracts. On the
 * wire a member is known only by its ProtoMember number, not its name. A property may be renamed,
 * but a number must not change or be reused while the other side still reads the old layout.
 * MsgType is static and has no ProtoMember, so it is never serialized. It comes from nameof, so
 * renaming a class changes its packet type string on every side that registers it. Field 1 Id on
 * the requests and on most replies lets a reply be paired with the request that had the same Id.
 */
using ProtoBuf;
using System;

// The messages service's packets (protobuf contracts), shared by the client and the stand-in server.
// Each *_msg class names its packet type in MsgType.
namespace QUATALOR.Services.Messages;

#region Enums
/// <summary>
/// Byte-backed, with Messages as value 0. req_auth_msg.AuthSvc is declared as a plain byte, so a
/// value of this enum has to be cast to byte before it is set there.
/// </summary>
public enum ClientAuthSvc : byte
{
    Messages
}

public enum EndpointClientType : byte
{
}

public enum ClientType : byte
{
}
#endregion

#region Data
[ProtoContract]
public class MessageType
{
    [ProtoMember(1)] public int Id { get; set; }
}

/// <summary>
/// Holds a message's header only. The body text is not a field here: it is fetched by Id through
/// req_msgbody_msg and arrives in rsp_msgbody_msg.
/// </summary>
[ProtoContract]
public class MessageInfo
{
    [ProtoMember(1)] public int Id { get; set; }
    /// <summary>
    /// Because of the empty-string initializer, a reader that receives no value for Title gets ""
    /// rather than null. This is also what happens when the sender sets Title to null, since
    /// protobuf-net does not write a null string.
    /// </summary>
    [ProtoMember(2)] public string Title { get; set; } = String.Empty;
    [ProtoMember(3)] public DateTime CreateDt { get; set; }
    [ProtoMember(4)] public bool IsDeleted { get; set; }
    [ProtoMember(5)] public bool IsEdited { get; set; }
    [ProtoMember(6)] public bool WasRead { get; set; }
    [ProtoMember(7)] public bool ForAll { get; set; }
    [ProtoMember(8)] public bool IsOwn { get; set; }
    [ProtoMember(9)] public bool IsBodyExist { get; set; }
    [ProtoMember(10)] public bool IsReceived { get; set; }
    [ProtoMember(11)] public string? SenderName { get; set; }
    /// <summary>
    /// Receivers has no initializer and protobuf-net writes nothing for a null or an empty array.
    /// Either one therefore reads back as null on the other side.
    /// </summary>
    [ProtoMember(12)] public string[]? Receivers { get; set; }
    /// <summary>
    /// Refers to a MessageType.Id from the list sent in rsp_msgtypes_msg. The type record itself is
    /// not embedded here.
    /// </summary>
    [ProtoMember(13)] public int MsgTypeId { get; set; }
}
#endregion

#region Requests
[ProtoContract]
public class req_auth_msg
{
    public static string MsgType => nameof(req_auth_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public string? ClientKey { get; set; }
    [ProtoMember(3)] public string? Version { get; set; }
    [ProtoMember(4)] public string? JWT { get; set; }
    [ProtoMember(5)] public int DllVer { get; set; }
    /// <summary>
    /// Follows the same rule as Receivers: after transport, null and an empty array cannot be told
    /// apart.
    /// </summary>
    [ProtoMember(6)] public string[]? Accounts { get; set; }
    [ProtoMember(7)] public string? LocalIP { get; set; }
    /// <summary>
    /// The type here is byte, not ClientAuthSvc. The same holds for field 9 and ClientType, so the
    /// enum values must be cast when these fields are set.
    /// </summary>
    [ProtoMember(8)] public byte AuthSvc { get; set; }
    [ProtoMember(9)] public byte ClientType { get; set; }
}

[ProtoContract]
public class req_disconnect_msg
{
    public static string MsgType => nameof(req_disconnect_msg);
    [ProtoMember(1)] public int Id { get; set; }
}

[ProtoContract]
public class req_unreadmsg_msg
{
    public static string MsgType => nameof(req_unreadmsg_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int StartMessageId { get; set; }
}

[ProtoContract]
public class req_msgbody_msg
{
    public static string MsgType => nameof(req_msgbody_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int MessageId { get; set; }
}

[ProtoContract]
public class req_addmessage_msg
{
    public static string MsgType => nameof(req_addmessage_msg);
    [ProtoMember(1)] public int Id { get; set; }
    /// <summary>
    /// Title and Body start as empty strings, so a missing or null value arrives as "" and code
    /// reading them needs no null check.
    /// </summary>
    [ProtoMember(2)] public string Title { get; set; } = String.Empty;
    [ProtoMember(3)] public string Body { get; set; } = String.Empty;
    [ProtoMember(4)] public int MsgTypeId { get; set; }
    [ProtoMember(5)] public bool ForAll { get; set; }
    /// <summary>
    /// Here the ClientType enum type is used directly, unlike the byte in req_auth_msg.
    /// protobuf-net writes enums as their numeric value, so both forms look the same on the wire.
    /// </summary>
    [ProtoMember(6)] public ClientType ReceiversType { get; set; }
    [ProtoMember(7)] public string[]? Receivers { get; set; }
    [ProtoMember(8)] public string? SenderAccount { get; set; }
}

/// <summary>
/// Has no ForAll or Receivers fields. The message is tied to an earlier one through OrigMessageId
/// instead.
/// </summary>
[ProtoContract]
public class req_addrespmsg_msg
{
    public static string MsgType => nameof(req_addrespmsg_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public string Title { get; set; } = String.Empty;
    [ProtoMember(3)] public string Body { get; set; } = String.Empty;
    [ProtoMember(4)] public int MsgTypeId { get; set; }
    [ProtoMember(5)] public int OrigMessageId { get; set; }
    [ProtoMember(6)] public string? SenderAccount { get; set; }
}

/// <summary>
/// Carries the full new title, body and type together, not only the fields that changed.
/// </summary>
[ProtoContract]
public class req_editmsg_msg
{
    public static string MsgType => nameof(req_editmsg_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int MessageId { get; set; }
    [ProtoMember(3)] public string Title { get; set; } = String.Empty;
    [ProtoMember(4)] public string Body { get; set; } = String.Empty;
    [ProtoMember(5)] public int MsgTypeId { get; set; }
}

[ProtoContract]
public class req_delmsg_msg
{
    public static string MsgType => nameof(req_delmsg_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int MessageId { get; set; }
}
#endregion

#region Responses
/// <summary>
/// Unlike the other replies listed here, it has no Id, so it cannot be paired with a request by Id.
/// </summary>
[ProtoContract]
public class rsp_auth_msg
{
    public static string MsgType => nameof(rsp_auth_msg);
    [ProtoMember(1)] public bool Result { get; set; }
    [ProtoMember(2)] public int ErrorCode { get; set; }
    [ProtoMember(3)] public string? ErrorMessage { get; set; }
}

[ProtoContract]
public class rsp_ok_msg
{
    public static string MsgType => nameof(rsp_ok_msg);
    [ProtoMember(1)] public int Id { get; set; }
}

[ProtoContract]
public class rsp_error_msg
{
    public static string MsgType => nameof(rsp_error_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int ErrorCode { get; set; }
    [ProtoMember(3)] public string? ErrorMessage { get; set; }
}

[ProtoContract]
public class rsp_begin_msg
{
    public static string MsgType => nameof(rsp_begin_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int MsgCount { get; set; }
}

[ProtoContract]
public class rsp_end_msg
{
    public static string MsgType => nameof(rsp_end_msg);
    [ProtoMember(1)] public int Id { get; set; }
}

[ProtoContract]
public class rsp_done_msg
{
    public static string MsgType => nameof(rsp_done_msg);
    [ProtoMember(1)] public int Id { get; set; }
}

[ProtoContract]
public class rsp_msgtypes_msg
{
    public static string MsgType => nameof(rsp_msgtypes_msg);
    /// <summary>
    /// The empty-array default means a reply listing no types reads back as an empty array, not
    /// null.
    /// </summary>
    [ProtoMember(1)] public MessageType[] MessageTypes { get; set; } = new MessageType[0];
}

[ProtoContract]
public class rsp_rmclients_msg
{
    public static string MsgType => nameof(rsp_rmclients_msg);
    [ProtoMember(1)] public string[] RmClients { get; set; } = new string[0];
}

[ProtoContract]
public class rsp_msgbody_msg
{
    public static string MsgType => nameof(rsp_msgbody_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public string MessageBody { get; set; } = String.Empty;
    [ProtoMember(3)] public int MsgId { get; set; }
}

[ProtoContract]
public class rsp_unreadmsg_msg
{
    public static string MsgType => nameof(rsp_unreadmsg_msg);
    [ProtoMember(1)] public int Id { get; set; }
    /// <summary>Never null on arrival: an empty list is not sent, so the empty default stays.</summary>
    [ProtoMember(2)] public MessageInfo[] Messages { get; set; } = new MessageInfo[0];
}

[ProtoContract]
public class rsp_addmessage_msg
{
    public static string MsgType => nameof(rsp_addmessage_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int MessageId { get; set; }
}

[ProtoContract]
public class rsp_addrespmsg_msg
{
    public static string MsgType => nameof(rsp_addrespmsg_msg);
    [ProtoMember(1)] public int Id { get; set; }
    [ProtoMember(2)] public int MessageId { get; set; }
}

/// <summary>
/// Has no Id field. Message defaults to a new MessageInfo, so after reading it is never null, even
/// when the sender left it null.
/// </summary>
[ProtoContract]
public class rsp_newmessage_msg
{
    public static string MsgType => nameof(rsp_newmessage_msg);
    [ProtoMember(1)] public MessageInfo Message { get; set; } = new MessageInfo();
}

/// <summary>
/// Repeats the header fields that req_editmsg_msg can change, but carries no body text.
/// </summary>
[ProtoContract]
public class rsp_editedmsg_msg
{
    public static string MsgType => nameof(rsp_editedmsg_msg);
    [ProtoMember(1)] public int MessageId { get; set; }
    [ProtoMember(2)] public string Title { get; set; } = String.Empty;
    [ProtoMember(3)] public int MsgTypeId { get; set; }
    [ProtoMember(4)] public bool IsBodyExist { get; set; }
}

[ProtoContract]
public class rsp_deletedmsg_msg
{
    public static string MsgType => nameof(rsp_deletedmsg_msg);
    [ProtoMember(1)] public int MessageId { get; set; }
}
#endregion
