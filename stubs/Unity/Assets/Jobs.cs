// Stand-in for Unity's Collections and Jobs packages: NativeArray<T> over managed memory, IJob scheduled on a worker thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Collections
{
    /// <summary>
    /// Mimics native arrays with managed arrays, and jobs with thread-pool tasks chained after
    /// their dependency.
    /// </summary>
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
    public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] items;
        /// <summary>
        /// The allocator and options are ignored, so the array is always zeroed, unlike Unity with
        /// UninitializedMemory.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { items = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { items = (T[])array.Clone(); }
        public int Length => items.Length;
        public bool IsCreated => items != null;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public T[] ToArray() => (T[])items.Clone();
        public void CopyTo(T[] array) => Array.Copy(items, array, items.Length);
        public void Dispose() => items = null;
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Unity.Jobs
{
    public interface IJob { void Execute(); }

    public struct JobHandle
    {
        internal Task task;
        /// <summary>True once the job has ended.</summary>
        public bool IsCompleted => task == null || task.IsCompleted;
        /// <summary>Waits for the job to end.</summary>
        public void Complete() { try { task?.Wait(); } catch (AggregateException e) { UnityEngine.Debug.LogException(e.InnerException ?? e); } }
    }

    public static class IJobExtensions
    {
        /// <summary>Runs the job's Execute on a worker thread.</summary>
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
        {
            var prior = dependsOn.task ?? Task.CompletedTask;
            return new JobHandle { task = prior.ContinueWith(_ => { try { jobData.Execute(); } catch (Exception e) { UnityEngine.Debug.LogException(e); } }, TaskScheduler.Default) };
        }

        public static void Run<T>(this T jobData) where T : struct, IJob => jobData.Execute();
    }
}
