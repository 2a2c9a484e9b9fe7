// Replacement for FluentScheduler (not served here): named jobs that really run on timers, the members the parts call.
using System.Collections.Concurrent;

namespace FluentScheduler
{
    public static class JobManager
    {
        private static readonly ConcurrentDictionary<string, Timer> Jobs = new();

        /// <summary>Starts the manager. No registries here: each job starts when it is added.</summary>
        public static void Initialize()
        {
        }

        /// <summary>Adds a job; a job added under a taken name replaces the old one.</summary>
        public static void AddJob(Action job, Action<Schedule> schedule)
        {
            var s = new Schedule();
            schedule(s);
            var timer = new Timer(_ =>
            {
                try { job(); }
                catch { }
            });
            if (Jobs.TryRemove(s.Name, out var old))
                old.Dispose();
            Jobs[s.Name] = timer;
            timer.Change(s.RunNow ? 0 : s.Interval, s.Interval);
        }

        public static void RemoveJob(string name)
        {
            if (Jobs.TryRemove(name, out var timer))
                timer.Dispose();
        }

        public static void RemoveAllJobs()
        {
            foreach (var name in Jobs.Keys)
                RemoveJob(name);
        }
    }

    public class Schedule
    {
        internal string Name { get; private set; } = Guid.NewGuid().ToString();
        internal bool RunNow { get; private set; }
        internal int Interval { get; set; } = Timeout.Infinite;

        public Schedule WithName(string name)
        {
            Name = name;
            return this;
        }

        public Schedule ToRunNow()
        {
            RunNow = true;
            return this;
        }

        public TimeUnit AndEvery(int interval) => new(this, interval);
    }

    public class TimeUnit
    {
        private readonly Schedule schedule;
        private readonly int interval;

        internal TimeUnit(Schedule schedule, int interval)
        {
            this.schedule = schedule;
            this.interval = interval;
        }

        public void Milliseconds() => schedule.Interval = interval;
    }
}
