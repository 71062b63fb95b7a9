// Stand-in for Unity Visual Scripting (Unity.VisualScripting): units with their ports, and a ScriptMachine whose flow graph enters each unit once its object starts.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.StandIn;

namespace Unity.VisualScripting
{
    public sealed class DoNotSerializeAttribute : Attribute { }

    public sealed class PortLabelHiddenAttribute : Attribute { }

    public sealed class NullMeansSelfAttribute : Attribute { }

    public sealed class InspectableAttribute : Attribute { }

    /// <summary>A node of a flow graph: Definition creates its ports.</summary>
    public abstract class Unit
    {
        private readonly List<ControlInput> controlInputs = new List<ControlInput>();

        protected abstract void Definition();

        protected ControlInput ControlInput(string key, Func<Flow, ControlOutput> action)
        {
            ControlInput port = new ControlInput(action);
            controlInputs.Add(port);
            return port;
        }

        protected ControlOutput ControlOutput(string key) => new ControlOutput();

        /// <summary>Tells the graph that entering the input goes on through the output; the stand-in's flow needs no more.</summary>
        protected void Succession(ControlInput source, ControlOutput destination)
        {
        }

        protected ValueInput ValueInput<T>(string key, T @default) => new ValueInput(@default);

        /// <summary>Defines the ports and enters each control input once, as an On Start event wired to them would.</summary>
        internal void Run(GameObject self)
        {
            controlInputs.Clear();
            Definition();
            foreach (ControlInput input in controlInputs) input.m_Action(new Flow(self));
        }
    }

    public sealed class ControlInput
    {
        internal readonly Func<Flow, ControlOutput> m_Action;

        internal ControlInput(Func<Flow, ControlOutput> action) { m_Action = action; }
    }

    public sealed class ControlOutput
    {
    }

    public sealed class ValueInput
    {
        internal readonly object m_Default;
        internal bool m_NullMeansSelf;

        internal ValueInput(object @default) { m_Default = @default; }

        public ValueInput NullMeansSelf()
        {
            m_NullMeansSelf = true;
            return this;
        }
    }

    /// <summary>One run through the graph, from the machine's object ("This").</summary>
    public sealed class Flow
    {
        private readonly GameObject m_Self;

        internal Flow(GameObject self) { m_Self = self; }

        /// <summary>
        /// Always yields the port's default (or the machine's object when null means self). Unity
        /// would read a connected port's value first.
        /// </summary>
        public T GetValue<T>(ValueInput input) => (T)(input.m_Default ?? (input.m_NullMeansSelf ? m_Self : null));
    }

    /// <summary>
    /// The graph on a scene object: { "units": [ { "type": "Full.Type.Name", "fields": { } } ] }, field values as in a
    /// prefab, { "ref": "Path" } counted from the scene's root. Each unit runs once when the object starts.
    /// </summary>
    public sealed class ScriptMachine : MonoBehaviour
    {
        [SerializeField] private string graph;

        private void Start()
        {
            using (JsonDocument doc = JsonDocument.Parse(graph))
            {
                foreach (JsonElement e in doc.RootElement.GetProperty("units").EnumerateArray())
                {
                    Unit unit = (Unit)Cloner.New(PrefabLoader.FindType(e.GetProperty("type").GetString()));
                    if (e.TryGetProperty("fields", out JsonElement fields)) PrefabLoader.SetMembers(unit, fields, transform.root.gameObject, name);
                    unit.Run(gameObject);
                }
            }
        }
    }
}
