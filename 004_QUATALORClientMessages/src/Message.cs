/*
 * Builds a read-only client-side view of one message from the service's MessageInfo record. All
 * flags and texts are copied as received, and the numeric type id is resolved against the list of
 * message types the client received from the server.
 */
using QUATALOR.Services.Messages;
using System;
using System.Linq;
using static QUATALOR.Client.Messages.MessagesClient;

namespace QUATALOR.Client.Messages;

public class Message
{
    /// <summary>
    /// Expects msgTypes to hold an entry whose Id equals messageInfo.MsgTypeId.
    /// </summary>
    internal Message(MessageInfo messageInfo, MessageType[] msgTypes)
    {
        Id = messageInfo.Id;
        Title = messageInfo.Title;
        CreateDt = messageInfo.CreateDt;
        IsDeleted = messageInfo.IsDeleted;
        IsEdited = messageInfo.IsEdited;
        WasRead = messageInfo.WasRead;
        ForAll = messageInfo.ForAll;
        IsOwn = messageInfo.IsOwn;
        Sender = messageInfo.SenderName;
        Receivers = messageInfo.Receivers;
        IsBodyExist = messageInfo.IsBodyExist;
        IsReceived = messageInfo.IsReceived;
        // First() throws InvalidOperationException when no type matches, so a message whose type
        // id is absent from msgTypes cannot be constructed.
        Type = msgTypes.Where(mt => mt.Id == messageInfo.MsgTypeId).First();
    }

    public int Id
    {
        get;
        private set;
    }

    public string Title
    {
        get;
        private set;
    }

    public DateTime CreateDt
    {
        get;
        private set;
    }

    public MessageType Type
    {
        get;
        private set;
    }

    public bool IsDeleted
    {
        get;
        private set;
    }

    public bool IsEdited
    {
        get;
        private set;
    }

    public bool WasRead
    {
        get;
        private set;
    }

    public bool ForAll
    {
        get;
        private set;
    }

    public bool IsOwn
    {
        get;
        private set;
    }

    public bool IsBodyExist
    {
        get;
        private set;
    }

    public bool IsReceived
    {
        get;
        private set;
    }

    public string? Sender
    {
        get;
        private set;
    }

    public string[]? Receivers
    {
        get;
        private set;
    }
}
