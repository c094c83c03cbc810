/*
 * Runs queued jobs on one dedicated background thread and hands their completion callbacks back to
 * the Unity main thread. ExecuteInBackground enqueues a job under a lock and signals an
 * AutoResetEvent. The thread started in Start wakes, drains the shared queue under that lock, runs
 * each job and passes its completion to ExecuteInMainThread. From the worker thread, that method
 * only queues the action and raises a volatile flag, which Update checks each frame before
 * draining and running the queued actions. Both queues are shared between threads and are only
 * touched inside their own locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace DravaRio
{
    /// <summary>
    /// Represents an object capable of executing work in background thread 
    /// as well as work in the UI thread/main thread. To be used from the game's UI thread/main thread.                    
    /// </summary>
    public class TPBackgroundWorker : MonoBehaviour
    {
        /// <summary>
        /// Work item to be executed in background thread.
        /// </summary>
        private class Job
        {
            /// <summary>
            /// Initializes a new instance of <see cref="DravaRio.TPBackgroundWorker.Job"/>.
            /// </summary>
            /// <param name="work">Some work to be definitely executed in background, otherwise why bother? </param>
            /// <param name="completion">An optional callback that will be executed in UI thread as soon as job is complete in background thread.</param>
            public Job(Action work, Action completion)
            {
                Work = work;
                Completion = completion;
            }
            
            /// <summary>
            /// Gets the work to be executed in background.
            /// </summary>
            public Action Work { get; private set; }
            /// <summary>
            /// Gets the completion callback to be executed in UI thread, if any.
            /// </summary>
            public Action Completion { get; private set; }
        }
        /// <summary>
        /// Pending jobs queue e.g. jobs to be executed in background thread.
        /// </summary>
        readonly Queue<Job> pendingJobs = new Queue<Job>();
        /// <summary>
        /// Work to be executed in UI thread queue.
        /// </summary>
        readonly Queue<Action> pendingMainThreadWork = new Queue<Action>();
        /// <summary>
        /// This event will be set/signaled when any of the two queues have an item enqueued.
        /// It's used to optimize the background thread cpu usage. 
        /// At some points in time there might not be any work, so this event is setup to 
        /// wait for a next signal until a work item is added to any of the two queues:
        /// - work to be done in background thread
        /// - work to be execute in UI thread
        /// </summary>
        readonly AutoResetEvent workReadyEvent = new AutoResetEvent(false);
        /// <summary>
        /// Gets whether the caller is running work in the worker background thread.
        /// </summary>
        private bool IsWorkerThread { get { return Thread.CurrentThread == workThread; } }
		
		/// <summary>
		/// To be used in case there are jobs expected to be done in the background, then with UI work.        
		/// </summary>
		private volatile bool isMainThreadWorkPending;
		/// <summary>
		/// Worker thread running all jobs in the background.
		/// Use ExecuteInBackground to enqueue new work to be executed.
		/// </summary>
        private Thread workThread;
		
        /// <summary>
        /// Script initialization callback.
        /// </summary>
        void Start()
        {
            // Start worker thread that will execute all jobs in background ASAP.
            workThread = new Thread(() => 
			{
				// Stores all jobs to be done before go to sleep waiting for more jobs. We use this intermediate
				// queue so new jobs don't have to wait until all current jobs are done, minimal performance improvement.
				// This queue is being reused over in every loop in order to avoid unecessary GC and performance loss.
				var jobsToDo = new Queue<Job>();

				while(true)  // This loop will keep running forever to keep the thread alive.
				{ 
				    // The outer try covers the whole cycle, so a failure while draining or
				    // dispatching is logged and the thread goes back to waiting.
				    try
				    {
				        // Waits until a new job is enqueued in event: workReadyEvent 
				        // or main thread signals that it needs this thread to do some work.
				        workReadyEvent.WaitOne();

                        // move all pending jobs into a local queue that will attend them.
                        lock(pendingJobs)
                        {
                            // An AutoResetEvent collapses several Set calls into one wake-up, so
                            // every pending job is drained here; three ExecuteInBackground calls
                            // made before the thread wakes are all run in one pass.
                            while (pendingJobs.Count > 0)
                            {
                                jobsToDo.Enqueue(pendingJobs.Dequeue());
                            }
                        }
                        // Jobs run outside the lock, so callers can keep enqueuing during a slow
                        // job; their Set leaves the event signalled for the next pass.
                        while (jobsToDo.Count > 0)
                        {
                            var job = jobsToDo.Dequeue();
                            // Jobs run one at a time, in enqueue order, on this single thread.
                            try
                            {
                                job.Work();  // Execute the work in background thread.
                            }
                            catch (Exception e)
                            {
                                TPLogger.LogError("Error running background task: "+e+"\n for job "+job, true);
                            }
                            // The completion is dispatched even when Work threw, so it does not
                            // signal success.
                            if (job.Completion != null)
                            {
                                // Called on the worker thread, so this always queues the callback
                                // for Update and never runs it here.
                                ExecuteInMainThread(job.Completion); // This will execute callback from main thread.
                            }
                        }
                    }
                    catch(Exception e) 
                    { 
						// Don't let this loop fail, ever. Just log the stuff and keep looping.
                        TPLogger.LogError("Error running task loop: " + e, true);
                    }
                } 
            });
            // Set as background thread so this thread is force to stop without
            // waiting for it when the application will stop its execution.
            workThread.IsBackground = true;
            // Jobs enqueued before Start are kept: their Set left the event signalled, so the
            // first WaitOne returns at once.
            workThread.Start();
        }
        /// <summary>
        /// Script update callback.
        /// </summary>
        void Update()
        {
            // The flag lets frames with nothing queued skip taking the lock.
            if(isMainThreadWorkPending)
			{	// Enqueued work that needed to be executed in main thread was detected. Proceed  with execution here.
                var toExecuteInMainThread = new Queue<Action>();
                lock(pendingMainThreadWork)
                {
                    while (pendingMainThreadWork.Count > 0)
                    {
                        toExecuteInMainThread.Enqueue(pendingMainThreadWork.Dequeue());
                    }
                    // The flag is cleared inside the same lock that enqueuers hold, so an action
                    // queued after this drain sets it again and runs next frame.
                    isMainThreadWorkPending = false;
                }
                // Actions run after the lock is released, so an action may call
                // ExecuteInMainThread again without blocking; from here that call runs inline.
                foreach (var work in toExecuteInMainThread)
                {
                    try
                    {
                        work();   // Execute the work in the main/UI thread.
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Error executing work on main thread: " + e); // Let the loop continue even if a work fails to execute.
                    }
                }
            }
        }
        
        /// <summary>
        /// Work to be executed only in main thread.
        /// This is useful in case the main work has callbacks executed 
        /// in background threads, e.g. web requests.
        /// </summary>
        /// <param name="work">Work code to be executed ASAP in main thread.</param>
        public void ExecuteInMainThread(Action work)
        {
            // If the caller is already running in the main thread,
            // do that work right away in such thread
            if (!IsWorkerThread)
            {
                // Any thread other than the worker runs the work inline, not only the main thread;
                // before Start, when workThread is still null, every caller takes this path.
                work();
            }
            else
            {   // Current thread from which this method is being called
                // is not the main thread, let's enqueue the work then to be 
                // executing in main thread. Main thread detects this work in
                // parallel with the rendering loop in the Update method.
                lock(pendingMainThreadWork)
                {
                    pendingMainThreadWork.Enqueue(work);
					// Raised inside the lock together with the enqueue, pairing with the clear in
					// Update.
					isMainThreadWorkPending = true;
                }
                return;
            }
        }
        
        /// <summary>
        /// Enqueues work to be execute in background thread as soon as possible.
        /// </summary>
        /// <param name="work">Work code to be executed ASAP in background thread.</param>
        /// <param name="onComplete">Optional: If this is not null it's executed ASAP in main UI thread.</param>
        public void ExecuteInBackground(Action work, Action onComplete = null)
        {
            // A null work fails when the worker calls it; the error is logged and onComplete is
            // still queued.
            var job = new Job(work,onComplete);
            // Lock is used in case thread contention happens while
            // enqueing new jobs and the worker thread is offloading the queue
            lock(pendingJobs)
            {
                pendingJobs.Enqueue(job);
            }
            // Tells background thread working loop to wake up, if possible.
            workReadyEvent.Set();
        }
        
    }
}
