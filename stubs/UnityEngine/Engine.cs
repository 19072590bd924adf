// Stand-in for the Unity engine (not Unity's code): coroutines, the frame that the host steps (trigger
// contacts between spheres, coroutines, LateUpdate), time, input fed by the host, screen, log and
// scene loading through the host's scene builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Runs its first step at once, then a step a frame; it waits while its behaviour is not active in hierarchy.
    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Routine;
        internal bool m_Stopped;

        private Coroutine(MonoBehaviour Owner, IEnumerator Routine)
        {
            m_Owner = Owner;
            m_Routine = Routine;
        }

        internal static Coroutine Start(MonoBehaviour Owner, IEnumerator Routine)
        {
            var Result = new Coroutine(Owner, Routine);
            if (Routine.MoveNext())
            {
                s_Running.Add(Result);
            }
            return Result;
        }

        // The coroutines started while the others are resumed are first resumed on the next frame.
        internal static void ResumeAll()
        {
            foreach (Coroutine Running in s_Running.ToArray())
            {
                GameObject Owner = Running.m_Owner.gameObject;
                if (!Running.m_Stopped && !Owner.m_Destroyed && Owner.activeInHierarchy && !Running.m_Routine.MoveNext())
                {
                    Running.m_Stopped = true;
                }
            }
            s_Running.RemoveAll(Running => Running.m_Stopped || Running.m_Owner.gameObject.m_Destroyed);
        }
    }

    // The host's side: it feeds the input, then steps each frame with its deltaTime.
    public static class Frame
    {
        private static HashSet<(SphereCollider, SphereCollider)> s_Contacts = new HashSet<(SphereCollider, SphereCollider)>();

        public static void Step(float DeltaTime)
        {
            Time.deltaTime = DeltaTime;
            SendTriggerContacts();
            Coroutine.ResumeAll();
            foreach (MonoBehaviour Behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!Behaviour.gameObject.m_Destroyed && Behaviour.gameObject.activeInHierarchy)
                {
                    Behaviour.SendMessage("LateUpdate");
                }
            }
            Input.Clear();
        }

        // Active spheres that overlap, one of them a trigger, not under the same root object.
        private static void SendTriggerContacts()
        {
            SphereCollider[] Colliders = Object.FindObjectsOfType<SphereCollider>();
            var Contacts = new HashSet<(SphereCollider, SphereCollider)>();
            for (int I = 0; I < Colliders.Length; I++)
            {
                for (int J = I + 1; J < Colliders.Length; J++)
                {
                    SphereCollider A = Colliders[I];
                    SphereCollider B = Colliders[J];
                    if ((A.isTrigger || B.isTrigger) && Root(A.transform) != Root(B.transform)
                        && (A.transform.position - B.transform.position).magnitude < A.radius + B.radius)
                    {
                        Contacts.Add((A, B));
                    }
                }
            }
            foreach (var Contact in Contacts)
            {
                Send(Contact, s_Contacts.Contains(Contact) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var Contact in s_Contacts.Where(C => !Contacts.Contains(C) && !C.Item1.gameObject.m_Destroyed && !C.Item2.gameObject.m_Destroyed))
            {
                Send(Contact, "OnTriggerExit");
            }
            s_Contacts = Contacts;
        }

        private static Transform Root(Transform Node)
        {
            return Node.parent == null ? Node : Root(Node.parent);
        }

        private static void Send((SphereCollider, SphereCollider) Contact, string MethodName)
        {
            foreach (MonoBehaviour Behaviour in Contact.Item1.gameObject.m_Components.OfType<MonoBehaviour>())
            {
                Behaviour.SendMessage(MethodName, Contact.Item2);
            }
            foreach (MonoBehaviour Behaviour in Contact.Item2.gameObject.m_Components.OfType<MonoBehaviour>())
            {
                Behaviour.SendMessage(MethodName, Contact.Item1);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    }

    // Holds the input that the host feeds before a frame; cleared at the end of that frame.
    public static class Input
    {
        private static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static bool GetButtonUp(string ButtonName)
        {
            return s_ButtonsUp.Contains(ButtonName);
        }

        public static bool GetKeyDown(KeyCode Key)
        {
            return s_KeysDown.Contains(Key);
        }

        public static void FeedButtonUp(string ButtonName)
        {
            s_ButtonsUp.Add(ButtonName);
        }

        public static void FeedKeyDown(KeyCode Key)
        {
            s_KeysDown.Add(Key);
        }

        internal static void Clear()
        {
            s_ButtonsUp.Clear();
            s_KeysDown.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Debug
    {
        public static void LogError(object Message)
        {
            Console.Error.WriteLine(Message);
        }

        public static void LogErrorFormat(string Format, params object[] Arguments)
        {
            Console.Error.WriteLine(Format, Arguments);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static int s_ActiveSceneBuildIndex;

        // The host's builder of a scene: it makes the objects of the scene of that build index.
        public static Action<int> SceneBuilder;

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = s_ActiveSceneBuildIndex };
        }

        // Destroys every object of the scene, then builds the scene again.
        public static void LoadScene(int SceneBuildIndex)
        {
            foreach (GameObject Root in GameObject.s_Objects.Where(G => G.transform.parent == null).ToArray())
            {
                Object.Destroy(Root);
            }
            Input.Clear();
            s_ActiveSceneBuildIndex = SceneBuildIndex;
            SceneBuilder(SceneBuildIndex);
        }
    }
}
