/*
 * Checks that SimpleTaskManager runs queued tasks in order and one at a time. A task returning
 * true stays current until it calls its callback, and one returning false is called again on a
 * later Update.
 */
using System.Collections.Generic;
using Sellaren;
using Xunit;

namespace Dragon.Tests
{
    public class SimpleTaskManagerTests
    {
        [Fact]
        public void TasksRunOneAtATimeAndARefusedTaskIsRetried()
        {
            var manager = new SimpleTaskManager();
            var log = new List<string>();
            SimpleTaskManager.OnComplete finishFirst = null;
            bool secondAccepts = false;

            manager.AddTask(done => { log.Add("first"); finishFirst = done; return true; });
            manager.AddTask(done => { log.Add("second"); if (secondAccepts) { done(); } return secondAccepts; });
            manager.AddTask(done => { log.Add("third"); done(); return true; });

            manager.Update();
            // The first task has not called its callback, so this Update does not start the
            // second.
            manager.Update();
            Assert.Equal(new[] { "first" }, log);

            finishFirst();
            // The second task refuses by returning false.
            manager.Update();
            Assert.Equal(new[] { "first", "second" }, log);

            secondAccepts = true;
            // In a single Update the second task is retried and finishes at once, and then the
            // third task runs.
            manager.Update();
            Assert.Equal(new[] { "first", "second", "second", "third" }, log);
        }
    }
}
