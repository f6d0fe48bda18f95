/*
 * Declares Rocket, a Unity MonoBehaviour component with no fields or behaviour.
 */
using Client;
using Client.Runtime;
using Hull.Types;
using UnityEngine;

namespace Utilities
{
    public class Rocket : MonoBehaviour
    {

    }
}
