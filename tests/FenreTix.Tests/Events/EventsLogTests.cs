/*
 * Checks that an event and a list of events survive XML round trips, and that a log4net appender
 * attached through MITEBEX_LogUtils receives error messages until it is detached. The log test
 * works on the root logger that the whole process shares, so the Mine helper keeps only the events
 * of its own logger name.
 */
using System;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Events;
using FenreTix.Classes.Log;
using FenreTix.Classes.Xml;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace FenreTix.Tests.Events
{
    public class EventsLogTests
    {
        [Fact]
        public void EventAndEventsList_GoToXmlAndBack()
        {
            var ev = new MITEBEX_Event(new MITEBEX_StringCode("E42"));
            ev.ShortDescription = "Avvio";
            ev.Description = "Avvio del servizio";
            var back = new MITEBEX_Event();
            back.FromXmlString(ev.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            Assert.Equal("E42", back.Code.Value);
            Assert.Equal("Avvio del servizio", back.Description);
            // The action date comes back through XML as an equal value.
            Assert.Equal(ev.ActionDate, back.ActionDate);

            var list = new MITEBEX_EventsList();
            list.Add(ev);
            list.Add(new MITEBEX_Event("Fine", "Fine del servizio"));
            var listBack = new MITEBEX_EventsList();
            // The list copy keeps the order in which the events were added.
            listBack.FromXmlNode(list.ToXmlNode());
            Assert.Equal(2, listBack.Count);
            Assert.Equal("Avvio", listBack[0].ShortDescription);
            Assert.Equal("Fine del servizio", listBack[1].Description);
            Assert.Contains("Fine del servizio", listBack.ToString());
        }

        [Fact]
        public void LogAppender_IsAttachedAndDetached_OnTheRootLogger()
        {
            ((Hierarchy)LogManager.GetRepository()).Configured = true;
            // The previous line marks the hierarchy as configured; log4net treats every level as
            // disabled on an unconfigured hierarchy, so without it nothing would reach the
            // appender.
            var appender = new MemoryAppender();
            ILog log = LogManager.GetLogger("EventsLog.LogTest");
            MITEBEX_LogUtils.AttachCustomAppender(appender);
            // Attaching the same appender twice still yields a single event below, so a repeat
            // attach does not double delivery.
            MITEBEX_LogUtils.AttachCustomAppender(appender);
            try
            {
                // The rendered message holds both the code 1400 and the text.
                MITEBEX_LogUtils.Error(log, 1400, "guasto", null);
                LoggingEvent logged = Assert.Single(Mine(appender));
                Assert.Contains("guasto", logged.RenderedMessage);
                Assert.Contains("1400", logged.RenderedMessage);
            }
            finally
            {
                // Detaching in finally keeps the appender off the shared root logger even when an
                // assertion fails.
                MITEBEX_LogUtils.DetachCustomAppender(appender);
            }
            // Logged after detaching, this event must not reach the appender, which still holds
            // only the earlier one.
            log.Error("after detach");
            Assert.Single(Mine(appender));
        }

        private static LoggingEvent[] Mine(MemoryAppender appender)
        {
            // Filters by logger name because the appender on the root logger also receives events
            // from other loggers.
            return Array.FindAll(appender.GetEvents(), e => e.LoggerName == "EventsLog.LogTest");
        }
    }
}
