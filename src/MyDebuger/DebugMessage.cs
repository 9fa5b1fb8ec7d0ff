/*
 * Stores each message Unity passes to the log callback in one of three static lists by severity,
 * then forwards it to subscribers of CustomHandle. Awake registers Handler as the log callback and
 * keeps the object across scene loads, so capture runs from that point on. A later listener can
 * read the lists to catch up and then subscribe for new messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;


    public class DebugMessage : MonoBehaviour
    {
        public class LogMessage
        {
            public string Condition;
            public string StackTrace;
        }
        public static List<LogMessage> Info = new List<LogMessage>();
        public static List<LogMessage> Warning = new List<LogMessage>();
        public static List<LogMessage> Error = new List<LogMessage>();
        private static Action<string, string, LogType> m_CustomHandle;
        public static event Action<string, string, LogType> CustomHandle
        {
            // The Synchronized accessors lock around add and remove, so concurrent subscribers do
            // not lose each other's delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_CustomHandle += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_CustomHandle -= value;
            }
        }
        // Use this for initialization
        void Awake()
        {
            Application.RegisterLogCallback(Handler);
            DontDestroyOnLoad(this.gameObject);

        }
        private void Handler(string condition, string stackTrace, LogType type)
        {
            List<LogMessage> list;
            switch (type)
            {
                case LogType.Assert:
                case LogType.Exception:
                case LogType.Error:
                    {
                        list = Error;
                    }
                    break;
                case LogType.Warning:
                    {
                        list = Warning;
                    }
                    break;
                default:
                {
                     list = Info;
                }
                break;
            }
            // Stored before forwarding. This class only appends, so the lists grow for the whole
            // run.
            list.Add(new LogMessage(){Condition = condition,StackTrace = stackTrace});

            // With no subscribers the delegate is null, so the call is skipped.
            if (m_CustomHandle != null)
            {
                m_CustomHandle(condition, stackTrace, type);
            }
        }
    }
