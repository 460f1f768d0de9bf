// Plain stand-in for Grasshopper (namespaces Grasshopper.Kernel.Data and Grasshopper): data paths,
// goo trees (GH_Structure) and plain trees (DataTree), written from what AntFarmGH calls.
using System.Collections;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public enum GH_SimplificationMode { None, CollapseLeadingOverlaps, CollapseAllOverlaps }

    public sealed class GH_Path : IEquatable<GH_Path>
    {
        private readonly int[] indices;

        public GH_Path(params int[] args) { indices = (int[])(args ?? new int[0]).Clone(); }

        public int Length => indices.Length;
        public int this[int index] => indices[index];

        public GH_Path AppendElement(int element) => new(indices.Concat(new[] { element }).ToArray());

        // True when this path is a strict prefix of the other; generations tells how many levels lie between.
        public bool IsAncestor(GH_Path potential_descendant, ref int generation_gap)
        {
            if (potential_descendant == null || potential_descendant.Length <= Length) return false;
            for (int i = 0; i < Length; i++)
                if (indices[i] != potential_descendant.indices[i]) return false;
            generation_gap = potential_descendant.Length - Length;
            return true;
        }

        public bool Equals(GH_Path other) => other is not null && indices.SequenceEqual(other.indices);
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => indices.Aggregate(17, (hash, i) => hash * 31 + i);
        public static bool operator ==(GH_Path a, GH_Path b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);
        public override string ToString() => "{" + string.Join(";", indices) + "}";
    }

    public interface IGH_Structure
    {
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList<GH_Path> Paths { get; }
        GH_Path get_Path(int index);
        IList get_Branch(int index);
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    // Branches keep the order they were first made in.
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        /// <summary>
        /// Paths stay in the order they were first made; Grasshopper's own GH_Structure keeps its
        /// paths sorted, so branch order can differ from Grasshopper when paths are added out of
        /// order.
        /// </summary>
        private readonly List<GH_Path> paths = new();
        private readonly Dictionary<GH_Path, List<T>> branches = new();

        public GH_Structure() { }

        public int PathCount => paths.Count;
        public int DataCount => branches.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public IList<GH_Path> Paths => paths.AsReadOnly();

        public GH_Path get_Path(int index) => paths[index];
        public IList get_Branch(int index) => branches[paths[index]];
        public IList get_Branch(GH_Path path) => branches.TryGetValue(path, out var branch) ? branch : null;
        public List<T> get_DataList(int index) => branches[paths[index]];
        public List<T> get_DataList(GH_Path path) => branches.TryGetValue(path, out var branch) ? branch : null;
        public T get_DataItem(GH_Path path, int index) => branches[path][index];
        public bool PathExists(GH_Path path) => path != null && branches.ContainsKey(path);

        public T get_FirstItem(bool skipNulls)
        {
            foreach (var item in this)
                if (!skipNulls || item != null) return item;
            return default;
        }

        internal List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var branch))
            {
                branch = new List<T>();
                branches.Add(path, branch);
                paths.Add(path);
            }
            return branch;
        }

        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data) => AppendRange(data, new GH_Path(0));
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public List<T> FlattenData() => paths.SelectMany(p => branches[p]).ToList();

        public IEnumerable<IGH_Goo> AllData(bool skipNulls) =>
            this.Where(item => !skipNulls || item != null).Cast<IGH_Goo>();

        public void Clear()
        {
            paths.Clear();
            branches.Clear();
        }

        // CollapseAllOverlaps drops every path element that all paths share, so a single {0} becomes {};
        // CollapseLeadingOverlaps drops only the shared elements at the start.
        public void Simplify(GH_SimplificationMode mode)
        {
            if (mode == GH_SimplificationMode.None || paths.Count == 0) return;
            int shortest = paths.Min(p => p.Length);
            var keep = new List<int>();
            bool leading = true;
            for (int i = 0; i < paths.Max(p => p.Length); i++)
            {
                bool shared = i < shortest && paths.All(p => p[i] == paths[0][i]);
                if (!shared) leading = false;
                if (!shared || (mode == GH_SimplificationMode.CollapseLeadingOverlaps && !leading)) keep.Add(i);
            }
            var old = paths.Select(p => (p, branches[p])).ToList();
            Clear();
            foreach (var (path, branch) in old)
                AppendRange(branch, new GH_Path(keep.Where(i => i < path.Length).Select(i => path[i]).ToArray()));
        }

        public IEnumerator<T> GetEnumerator() => paths.SelectMany(p => branches[p]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
    }
}

namespace Grasshopper
{
    // A tree of plain values (or goo) by path; branches keep the order they were first made in.
    public class DataTree<T> : IGH_DataTree
    {
        private readonly List<GH_Path> paths = new();
        private readonly Dictionary<GH_Path, List<T>> branches = new();

        public DataTree() { }

        public IList<GH_Path> Paths => paths.AsReadOnly();
        public List<List<T>> Branches => paths.Select(p => branches[p]).ToList();

        public List<T> Branch(GH_Path path) => branches.TryGetValue(path, out var branch) ? branch : null;
        IList IGH_DataTree.get_Branch(GH_Path path) => Branch(path);

        private List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var branch))
            {
                branch = new List<T>();
                branches.Add(path, branch);
                paths.Add(path);
            }
            return branch;
        }

        public void Add(T data) => Add(data, new GH_Path(0));
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data) => AddRange(data, new GH_Path(0));
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
    }
}
