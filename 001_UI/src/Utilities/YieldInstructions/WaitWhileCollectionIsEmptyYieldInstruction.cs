/*
 * Unity yield instruction that keeps a coroutine suspended while the given collection's Count is
 * zero, re-reading Count on each poll.
 */
using System.Collections;
using UnityEngine;

namespace Utilities.YieldInstructions
{
    public class WaitWhileCollectionIsEmptyYieldInstruction : CustomYieldInstruction
    {
        private readonly ICollection _colection;

        public WaitWhileCollectionIsEmptyYieldInstruction(ICollection colection)
        {
            _colection = colection;
        }

        public override bool keepWaiting { get { return _colection.Count == 0; } }
    }
}
