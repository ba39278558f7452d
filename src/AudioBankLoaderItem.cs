using System;
using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// One audio bank: the identifier its sounds are posted under and the bank object to create.
    /// </summary>
    [Serializable]
    public class AudioBankLoaderItem
    {
        public string objectIdentifier;
        public GameObject bank;
    }
}
