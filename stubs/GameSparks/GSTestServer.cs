// Stand-in for the GameSparks SDK: GSTestServer is NOT vendor API, only the test hook that plays the game server.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;

namespace GameSparks.Core
{
    public static class GSTestServer
    {
        private static readonly Dictionary<string, Func<GSData, string>> answers = new Dictionary<string, Func<GSData, string>>();
        private static readonly List<GSData> sent = new List<GSData>();

        // Every request sent, as its data: "@class" (e.g. ".LogEventRequest") and the fields set.
        public static List<GSData> Sent
        {
            get { return sent; }
        }

        // Server up: GS.Available unless the game called GS.Disconnect() (GS.Reconnect() undoes that).
        public static void Start()
        {
            GS.ServerUp = true;
        }

        public static void Stop()
        {
            GS.ServerUp = false;
        }

        // Server down, no answers, no sent requests, not authenticated, not disconnected; listeners untouched.
        public static void Clear()
        {
            GS.ServerUp = false;
            GS.Disconnected = false;
            GS.LoggedIn = false;
            answers.Clear();
            sent.Clear();
        }

        // Key: request class name without "Request" (e.g. "Authentication"), or a LogEventRequest's event key.
        // The answer gets the request's data and returns the response JSON.
        public static void Answer(string key, Func<GSData, string> answer)
        {
            answers[key] = answer;
        }

        // A message from the server; its "@class" picks the message type, whose Listener (if set) is called.
        public static void Deliver(string json)
        {
            GSData data = GSJson.ParseObject(json, "Message");
            switch (data.GetString("@class"))
            {
                case ".MatchFoundMessage":
                    MatchFoundMessage.Listener?.Invoke(new MatchFoundMessage(data));
                    break;
                case ".MatchUpdatedMessage":
                    MatchUpdatedMessage.Listener?.Invoke(new MatchUpdatedMessage(data));
                    break;
                case ".MatchNotFoundMessage":
                    MatchNotFoundMessage.Listener?.Invoke(new MatchNotFoundMessage(data));
                    break;
                case ".ScriptMessage":
                    ScriptMessage.Listener?.Invoke(new ScriptMessage(data));
                    break;
                default:
                    throw new ArgumentException("Unknown message @class: " + data.GetString("@class"));
            }
        }

        // Records the request and returns the response data (an "error" one when down or unanswered).
        internal static GSData Handle(GSData request, string key)
        {
            sent.Add(request);
            Func<GSData, string> answer;
            if (!GS.Available)
            {
                return GSJson.ParseObject("{\"error\":{\"connection\":\"NOT_AVAILABLE\"}}", "Response");
            }
            if (key == null || !answers.TryGetValue(key, out answer))
            {
                return GSJson.ParseObject("{\"error\":{\"request\":\"NO_ANSWER\"}}", "Response");
            }
            GSData response = GSJson.ParseObject(answer(request), "Answer for " + key);
            string type = request.GetString("@class");
            bool logsIn = type == ".AuthenticationRequest" || type == ".RegistrationRequest" || type == ".SteamConnectRequest";
            if (logsIn && !IsError(response) && GS.Available)
            {
                GS.LoggedIn = true;
            }
            return response;
        }

        // A response is an error when it has a non-null "error" member.
        internal static bool IsError(GSData response)
        {
            object error;
            return response.BaseData.TryGetValue("error", out error) && error != null;
        }
    }
}
