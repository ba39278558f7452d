// Stand-in for the Rewired input package: Rewired.ReInput.MappingHelper, the actions and map categories of the input setup. The host registers them, e.g. from the game's RewiredConsts classes (AddActions/AddMapCategories read their int constants).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rewired
{
    public static partial class ReInput
    {
        public class MappingHelper
        {
            private readonly Dictionary<int, InputAction> m_actionsById = new Dictionary<int, InputAction>();
            private readonly Dictionary<string, InputAction> m_actionsByName = new Dictionary<string, InputAction>();
            private readonly Dictionary<string, int> m_categories = new Dictionary<string, int>();

            private void AddAction(int id, string name)
            {
                InputAction action = new InputAction(id, name);
                m_actionsById[id] = action;
                m_actionsByName[name] = action;
            }

            /// <summary>Adds one action for each int constant of the class (name = field name, id = value).</summary>
            public void AddActions(Type constants)
            {
                foreach (KeyValuePair<string, int> pair in ReadConstants(constants))
                {
                    AddAction(pair.Value, pair.Key);
                }
            }

            private void AddMapCategory(int id, string name)
            {
                m_categories[name] = id;
            }

            public void AddMapCategories(Type constants)
            {
                foreach (KeyValuePair<string, int> pair in ReadConstants(constants))
                {
                    AddMapCategory(pair.Value, pair.Key);
                }
            }

            public InputAction GetAction(int actionId)
            {
                InputAction action;
                return m_actionsById.TryGetValue(actionId, out action) ? action : null;
            }

            public InputAction GetAction(string actionName)
            {
                InputAction action;
                return actionName != null && m_actionsByName.TryGetValue(actionName, out action) ? action : null;
            }

            /// <summary>The id of the named map category, or -1.</summary>
            public int GetMapCategoryId(string name)
            {
                int id;
                return name != null && m_categories.TryGetValue(name, out id) ? id : -1;
            }

            private static IEnumerable<KeyValuePair<string, int>> ReadConstants(Type constants)
            {
                FieldInfo[] fields = constants.GetFields(BindingFlags.Public | BindingFlags.Static);
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].IsLiteral && fields[i].FieldType == typeof(int))
                    {
                        yield return new KeyValuePair<string, int>(fields[i].Name, (int)fields[i].GetRawConstantValue());
                    }
                }
            }
        }
    }
}
