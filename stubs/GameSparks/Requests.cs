// Stand-in for the GameSparks SDK: requests keep their fields and answer their callback through GSTestServer.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse>
    {
        private readonly GSData data = new GSData();
        private readonly string name;
        private readonly Func<GSData, TResponse> makeResponse;

        // name: the class name without "Request", which is also the GSTestServer.Answer key.
        internal GSTypedRequest(string name, Func<GSData, TResponse> makeResponse)
        {
            this.name = name;
            this.makeResponse = makeResponse;
            data.BaseData["@class"] = "." + name + "Request";
        }

        internal virtual string AnswerKey
        {
            get { return name; }
        }

        internal GSData Data
        {
            get { return data; }
        }

        internal TRequest Set(string key, object value)
        {
            data.BaseData[key] = value;
            return (TRequest)this;
        }

        // Answers synchronously: an error response when the server is unavailable or has no answer for this request.
        public void Send(Action<TResponse> callback)
        {
            // Unlike the SDK's Send, which sends the request over its connection and calls back
            // only when the response arrives, this stub hands a copy of the fields to GSTestServer
            // and runs the callback before Send returns.
            GSData response = GSTestServer.Handle(new GSData(data.BaseData), AnswerKey);
            TResponse result = makeResponse(response);
            if (callback != null)
            {
                callback(result);
            }
        }
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base("Authentication", d => new AuthenticationResponse(d))
        {
        }

        public AuthenticationRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public AuthenticationRequest SetPassword(string password)
        {
            return Set("password", password);
        }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest() : base("Registration", d => new RegistrationResponse(d))
        {
        }

        public RegistrationRequest SetDisplayName(string displayName)
        {
            return Set("displayName", displayName);
        }

        public RegistrationRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public RegistrationRequest SetPassword(string password)
        {
            return Set("password", password);
        }
    }

    public class SteamConnectRequest : GSTypedRequest<SteamConnectRequest, AuthenticationResponse>
    {
        public SteamConnectRequest() : base("SteamConnect", d => new AuthenticationResponse(d))
        {
        }

        public SteamConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
        {
            return Set("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
        }

        public SteamConnectRequest SetSessionTicket(string sessionTicket)
        {
            return Set("sessionTicket", sessionTicket);
        }
    }

    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base("Matchmaking", d => new MatchmakingResponse(d))
        {
        }

        public MatchmakingRequest SetSkill(long skill)
        {
            return Set("skill", (double)skill);
        }

        public MatchmakingRequest SetMatchShortCode(string matchShortCode)
        {
            return Set("matchShortCode", matchShortCode);
        }

        public MatchmakingRequest SetDurable(bool durable)
        {
            return Set("durable", durable);
        }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEvent", d => new LogEventResponse(d))
        {
        }

        // The GSTestServer.Answer key of an event is its event key.
        internal override string AnswerKey
        {
            get { return Data.GetString("eventKey"); }
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            return Set("eventKey", eventKey);
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            return Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            return Set(key, (double)value);
        }

        public LogEventRequest SetDurable(bool durable)
        {
            return Set("durable", durable);
        }
    }

    public class MatchDetailsRequest : GSTypedRequest<MatchDetailsRequest, MatchDetailsResponse>
    {
        public MatchDetailsRequest() : base("MatchDetails", d => new MatchDetailsResponse(d))
        {
        }

        public MatchDetailsRequest SetMatchId(string matchId)
        {
            return Set("matchId", matchId);
        }

        public MatchDetailsRequest SetDurable(bool durable)
        {
            return Set("durable", durable);
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetails", d => new AccountDetailsResponse(d))
        {
        }
    }

    public class LeaderboardsEntriesRequest : GSTypedRequest<LeaderboardsEntriesRequest, LeaderboardsEntriesResponse>
    {
        public LeaderboardsEntriesRequest() : base("LeaderboardsEntries", d => new LeaderboardsEntriesResponse(d))
        {
        }

        public LeaderboardsEntriesRequest SetLeaderboards(List<string> leaderboards)
        {
            return Set("leaderboards", leaderboards == null ? null : new List<object>(leaderboards));
        }

        public LeaderboardsEntriesRequest SetPlayer(string player)
        {
            return Set("player", player);
        }
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest() : base("AroundMeLeaderboard", d => new AroundMeLeaderboardResponse(d))
        {
        }

        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string leaderboardShortCode)
        {
            return Set("leaderboardShortCode", leaderboardShortCode);
        }

        public AroundMeLeaderboardRequest SetDontErrorOnNotSocial(bool dontErrorOnNotSocial)
        {
            return Set("dontErrorOnNotSocial", dontErrorOnNotSocial);
        }

        public AroundMeLeaderboardRequest SetEntryCount(long entryCount)
        {
            return Set("entryCount", (double)entryCount);
        }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest() : base("LeaderboardData", d => new LeaderboardDataResponse(d))
        {
        }

        public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode)
        {
            return Set("leaderboardShortCode", leaderboardShortCode);
        }

        public LeaderboardDataRequest SetDontErrorOnNotSocial(bool dontErrorOnNotSocial)
        {
            return Set("dontErrorOnNotSocial", dontErrorOnNotSocial);
        }

        public LeaderboardDataRequest SetEntryCount(long entryCount)
        {
            return Set("entryCount", (double)entryCount);
        }

        public LeaderboardDataRequest SetOffset(long offset)
        {
            return Set("offset", (double)offset);
        }
    }
}
