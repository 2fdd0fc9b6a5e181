// Stand-in for the GameSparks SDK: responses read everything from the JSON the test's answer returned.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public abstract class GSTypedResponse
    {
        internal readonly GSData Response;

        internal GSTypedResponse(GSData response)
        {
            Response = response;
        }

        // The whole response object.
        public IDictionary<string, object> JSONData
        {
            get { return Response.BaseData; }
        }

        public bool HasErrors
        {
            get { return GSTestServer.IsError(Response); }
        }

        // The "error" object; empty when none.
        public GSData Errors
        {
            // A response without an "error" object gives an empty GSData in this stub, unlike the
            // GameSparks SDK, which gives null, so a test cannot tell an absent error from an
            // empty one by checking for null.
            get { return Response.GetGSData("error") ?? new GSData(); }
        }

        // The "scriptData" object; empty when none.
        public GSData ScriptData
        {
            // A response without a "scriptData" object gives an empty GSData here, where the
            // GameSparks SDK gives null.
            get { return Response.GetGSData("scriptData") ?? new GSData(); }
        }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        internal AuthenticationResponse(GSData response) : base(response)
        {
        }

        public string DisplayName
        {
            get { return Response.GetString("displayName"); }
        }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        internal RegistrationResponse(GSData response) : base(response)
        {
        }

        public string DisplayName
        {
            get { return Response.GetString("displayName"); }
        }

        public bool? NewPlayer
        {
            get { return Response.GetBoolean("newPlayer"); }
        }
    }

    public class MatchmakingResponse : GSTypedResponse
    {
        internal MatchmakingResponse(GSData response) : base(response)
        {
        }
    }

    public class LogEventResponse : GSTypedResponse
    {
        internal LogEventResponse(GSData response) : base(response)
        {
        }
    }

    public class MatchDetailsResponse : GSTypedResponse
    {
        internal MatchDetailsResponse(GSData response) : base(response)
        {
        }

        public string MatchId
        {
            get { return Response.GetString("matchId"); }
        }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        internal AccountDetailsResponse(GSData response) : base(response)
        {
        }

        public string DisplayName
        {
            get { return Response.GetString("displayName"); }
        }

        public string UserId
        {
            get { return Response.GetString("userId"); }
        }
    }

    public class LeaderboardsEntriesResponse : GSTypedResponse
    {
        internal LeaderboardsEntriesResponse(GSData response) : base(response)
        {
        }
    }

    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        internal AroundMeLeaderboardResponse(GSData response) : base(response)
        {
        }

        public string LeaderboardShortCode
        {
            get { return Response.GetString("leaderboardShortCode"); }
        }

        public List<LeaderboardEntry> Data
        {
            get { return LeaderboardEntry.ListOf(Response); }
        }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        internal LeaderboardDataResponse(GSData response) : base(response)
        {
        }

        public string LeaderboardShortCode
        {
            get { return Response.GetString("leaderboardShortCode"); }
        }

        public List<LeaderboardEntry> Data
        {
            get { return LeaderboardEntry.ListOf(Response); }
        }
    }

    // One object of a leaderboard response's "data" array.
    public class LeaderboardEntry
    {
        private readonly GSData entry;

        internal LeaderboardEntry(GSData entry)
        {
            this.entry = entry;
        }

        // The whole entry, score fields included.
        public GSData BaseData
        {
            get { return entry; }
        }

        public string UserId
        {
            get { return entry.GetString("userId"); }
        }

        public string UserName
        {
            get { return entry.GetString("userName"); }
        }

        public string Country
        {
            get { return entry.GetString("country"); }
        }

        public long? Rank
        {
            get { return entry.GetLong("rank"); }
        }

        internal static List<LeaderboardEntry> ListOf(GSData response)
        {
            List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
            List<object> data = response.GetList("data");
            if (data != null)
            {
                foreach (object item in data)
                {
                    GSData entry = item as GSData;
                    if (entry != null)
                    {
                        entries.Add(new LeaderboardEntry(entry));
                    }
                }
            }
            return entries;
        }
    }
}
