/*
 * Turns action strings of the form command:arg:arg into calls on IQuestAction implementations.
 * Initialize finds each concrete IQuestAction type in this assembly by reflection, creates one
 * instance of each with its parameterless constructor and files it under its command name, ordered
 * by priority. PerformAction then splits the string, looks up the command and tries its actions in
 * ascending priority until one returns true. Until Initialize has run, the map is empty and every
 * action string is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belsavel.Core;
using Belsavel.Core.Initialization;

namespace Belsavel.QuestActions
{
    public class QuestActionManager : Singleton<QuestActionManager>, IInitializable
    {
        private bool _initialized = false;

        // These are change to lists of IQuestAction sorted by Priority.
        private Dictionary<string, SortedList<QuestActionPriority, IQuestAction>> _stringToTypeMap = new Dictionary<string, SortedList<QuestActionPriority, IQuestAction>>();

        public QuestActionManager ()
		{
		}
		
		#region Singleton Members
        public void Initialize()
        {
            // Repeat calls do nothing, so InitializeBeforeLogin and any later caller can both
            // invoke Initialize.
            if (_initialized)
            {
                return;
            }

            Assembly asm        = Assembly.GetAssembly(typeof(QuestActionManager));

            IEnumerable<Type> questActionTypes = asm.GetTypes().Where(type => type.ImplementsInterface(typeof(IQuestAction)) && !type.IsAbstract);

            foreach (Type type in questActionTypes)
            {
                IQuestAction questAction   = (IQuestAction)Activator.CreateInstance(type);
                String command          = (String)type.GetMethod("GetCommand").Invoke(questAction, null);

                if(!_stringToTypeMap.ContainsKey(command))
                {
                    _stringToTypeMap[command] = new SortedList<QuestActionPriority, IQuestAction>();
                }
                // SortedList.Add throws ArgumentException on a duplicate key, so two actions with
                // the same command and priority make initialization throw.
                _stringToTypeMap[command].Add(questAction.GetPriority(), questAction);
            }

            _initialized = true;
        }

        public void InitializeBeforeLogin()
        {
            Initialize();
        }

        public string InitializeErrorMessage
        {
            // Initialization never reports a failure or an error message.
            get { return null; }
        }

        public bool InitializedFailed
        {
            get { return false; }
        }

        public bool IsInitialized
        {
            get { return _initialized; }
        }
        #endregion

        public bool IsValidAction(string actionString)
        {
            if (string.IsNullOrEmpty(actionString))
            {
                return false;
            }
            // The command is the text before the first ':'; for example, spendCash:250:17:0 gives
            // spendCash.
            string command = GetCommand(actionString);
            return _stringToTypeMap.ContainsKey(command);
        }

        public void PerformAction(string actionString)
        {
            if (string.IsNullOrEmpty(actionString))
            {
                return;
            }

            if (!IsValidAction(actionString))
            {
                return;
            }

            string[] components = GetCommandComponents(actionString);
            string command      = GetCommand (actionString);
            SortedList<QuestActionPriority, IQuestAction> questActionList   = _stringToTypeMap[command];

            // SortedList enumerates its keys in ascending order, so lower priorities go first, and
            // if every action returns false the string has no effect.
            foreach (KeyValuePair<QuestActionPriority, IQuestAction> actionList in questActionList)
            {
                IQuestAction questAction    = actionList.Value;
                if (questAction.Perform(components))
                {
                    return;
                }
            }
        }
		
		#region Private Members
        private string GetCommand(string actionString)
        {
            string[] components = GetCommandComponents(actionString);
            // Split always returns at least one element, so index 0 exists even without a
            // separator.
            return components[0];
        }

        private string[] GetCommandComponents(string actionString)
        {
            // StringSplitOptions.None keeps empty pieces, so a::b gives three components with an
            // empty middle one.
            return actionString.Split(new string[] {QuestActionConstants.kActionStringSeparator}, StringSplitOptions.None);
        }
		#endregion
	}
}
