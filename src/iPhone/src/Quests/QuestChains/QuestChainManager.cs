/*
 * Groups quests into QuestChain objects keyed by chain name, creating a chain the first time a
 * name appears. Once all quests are added, ValidateChains drops each chain whose ValidateChain
 * fails, so NamedQuestChain afterwards finds only chains that passed.
 */
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.Quests
{
    public class QuestChainManager
    {
        private Dictionary<string, QuestChain> _questChains;

        public QuestChainManager()
        {
            _questChains = new Dictionary<string, QuestChain>();
        }

        public void AddQuest(IQuest quest)
        {
            // Quests with no chain name, such as NullQuest, stay out of every chain.
            if (string.IsNullOrEmpty(quest.ChainName))
            {
                return;
            }

            QuestChain questChain;
            if (!_questChains.TryGetValue(quest.ChainName, out questChain))
            {
                _questChains[quest.ChainName] = new QuestChain();
                questChain = _questChains[quest.ChainName];
            }
            questChain.InsertQuest(quest);
        }

        public QuestChain NamedQuestChain(string chainName)
        {
            QuestChain result = null;

            // A null name and an unknown name both give null.
            if (chainName != null)
            {
                _questChains.TryGetValue(chainName, out result);
            }

            return result;
        }

        public void CleanUp()
        {
            _questChains.Clear();
        }

        public void ValidateChains()
        {
            // Keys are gathered first because removing from a Dictionary while enumerating it
            // makes the enumerator throw.
            List<string> removeKeys = new List<string>();
            Dictionary<string, QuestChain>.Enumerator questChainEnum = _questChains.GetEnumerator();
            while(questChainEnum.MoveNext())
            {
                KeyValuePair<string, QuestChain> entry = questChainEnum.Current;
                if (!entry.Value.ValidateChain())
                {
                    removeKeys.Add(questChainEnum.Current.Key);
                }
            }

            // remove invalid chains.
            for(int i = 0; i < removeKeys.Count; i++)
            {
                _questChains.Remove(removeKeys[i]);
            }
        }
    }
}
