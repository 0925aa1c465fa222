/*
 * Describes a button-like setting that carries a callback instead of a stored value. It accepts
 * either a plain UnityAction or a Task-returning delegate, which is wrapped into a UnityAction.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

    public class ActionSettingAttributes : SettingAttributes
    {
        public UnityAction Action;

        public ActionSettingAttributes(
            string name,
            string verboseName,
            string group,
            string hint,
            UnityAction action
        ) : base(SettingType.ACTION, name, verboseName, group, hint)
        {
            Action = action;
        }

        /// <summary>
        /// Signature for asynchronous actions; the constructor below adapts it to the UnityAction
        /// that Action holds.
        /// </summary>
        public delegate Task ActionSettingTaskAction();
        public ActionSettingAttributes(
            string name,
            string verboseName,
            string group,
            string hint,
            ActionSettingTaskAction action
        ) : base(SettingType.ACTION, name, verboseName, group, hint)
        {
            // Awaited so that a failure is reported, not dropped with the task.
            Action = new(async () => {
                await action();
            });
        }
    }
