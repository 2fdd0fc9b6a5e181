// Stand-in for the GameSparks SDK: server messages, delivered by GSTestServer.Deliver to each type's Listener.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class MatchFoundMessage
    {
        private readonly GSData message;

        internal MatchFoundMessage(GSData message)
        {
            this.message = message;
        }

        public static Action<MatchFoundMessage> Listener { get; set; }

        public string MatchShortCode
        {
            get { return message.GetString("matchShortCode"); }
        }

        public string MatchId
        {
            get { return message.GetString("matchId"); }
        }

        public List<MatchParticipant> Participants
        {
            get { return MatchParticipant.ListOf(message); }
        }
    }

    public class MatchUpdatedMessage
    {
        private readonly GSData message;

        internal MatchUpdatedMessage(GSData message)
        {
            this.message = message;
        }

        public static Action<MatchUpdatedMessage> Listener { get; set; }

        public List<MatchParticipant> Participants
        {
            get { return MatchParticipant.ListOf(message); }
        }
    }

    public class MatchNotFoundMessage
    {
        internal MatchNotFoundMessage(GSData message)
        {
        }

        public static Action<MatchNotFoundMessage> Listener { get; set; }
    }

    public class ScriptMessage
    {
        private readonly GSData message;

        internal ScriptMessage(GSData message)
        {
            this.message = message;
        }

        public static Action<ScriptMessage> Listener { get; set; }

        // The "data" object; empty when none.
        public GSData Data
        {
            get { return message.GetGSData("data") ?? new GSData(); }
        }
    }

    // One object of a message's "participants" array.
    public class MatchParticipant
    {
        private readonly GSData participant;

        internal MatchParticipant(GSData participant)
        {
            this.participant = participant;
        }

        public string Id
        {
            get { return participant.GetString("id"); }
        }

        public string DisplayName
        {
            get { return participant.GetString("displayName"); }
        }

        // The "scriptData" object; empty when none.
        public GSData ScriptData
        {
            get { return participant.GetGSData("scriptData") ?? new GSData(); }
        }

        internal static List<MatchParticipant> ListOf(GSData message)
        {
            List<MatchParticipant> participants = new List<MatchParticipant>();
            List<object> list = message.GetList("participants");
            if (list != null)
            {
                foreach (object item in list)
                {
                    GSData participant = item as GSData;
                    if (participant != null)
                    {
                        participants.Add(new MatchParticipant(participant));
                    }
                }
            }
            return participants;
        }
    }
}
