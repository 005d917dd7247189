// Stands in for the AutoCAD API (Autodesk.AutoCAD.DatabaseServices): a drawing's database with
// its block table and model space, transactions, and the lightweight polyline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DxfCode
    {
        Start = 0
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public struct Handle
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId
    {
        internal ObjectId(Database database, long handle)
        {
            Database = database;
            Handle = new Handle(handle);
        }

        public static ObjectId Null => default(ObjectId);
        public Database Database { get; }
        public Handle Handle { get; }
        public bool IsNull => Database == null;

        public static bool operator ==(ObjectId a, ObjectId b) => a.Database == b.Database && a.Handle.Value == b.Handle.Value;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object obj) => obj is ObjectId id && id == this;
        public override int GetHashCode() => Handle.Value.GetHashCode();
        public override string ToString() => IsNull ? "(null)" : Handle.ToString();
    }

    public abstract class DBObject : Drawable, IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public Handle Handle => ObjectId.Handle;
        public Database Database => ObjectId.Database;

        public void Dispose()
        {
        }
    }

    public class Database
    {
        private readonly Dictionary<long, DBObject> _objects = new Dictionary<long, DBObject>();
        private long _nextHandle = 0x20;

        public Database()
        {
            TransactionManager = new TransactionManager();
            var blockTable = new BlockTable();
            BlockTableId = Add(blockTable);
            blockTable.Add(BlockTableRecord.ModelSpace, Add(new BlockTableRecord()));
        }

        public ObjectId BlockTableId { get; }
        public TransactionManager TransactionManager { get; }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            // createIfNotFound and identifier are ignored, so an unknown handle gives
            // ObjectId.Null even when createIfNotFound is true; AutoCAD creates an id in that
            // case.
            return _objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : ObjectId.Null;
        }

        internal ObjectId Add(DBObject obj)
        {
            var handle = _nextHandle++;
            _objects.Add(handle, obj);
            obj.ObjectId = new ObjectId(this, handle);
            return obj.ObjectId;
        }

        internal void Remove(DBObject obj)
        {
            _objects.Remove(obj.Handle.Value);
            obj.ObjectId = ObjectId.Null;
        }

        internal DBObject GetObject(ObjectId id)
        {
            if (id.Database != this || !_objects.TryGetValue(id.Handle.Value, out var obj))
                throw new InvalidOperationException("eWasErased: " + id);
            return obj;
        }
    }

    public class TransactionManager
    {
        private readonly Stack<Transaction> _transactions = new Stack<Transaction>();

        public Transaction TopTransaction => _transactions.Count == 0 ? null : _transactions.Peek();

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(this);
            _transactions.Push(transaction);
            return transaction;
        }

        internal void End(Transaction transaction)
        {
            if (TopTransaction == transaction)
                _transactions.Pop();
        }
    }

    /// <summary>
    /// What is appended to a block table record while this is the top transaction is undone when
    /// it is disposed without Commit.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly TransactionManager _manager;
        private readonly List<KeyValuePair<BlockTableRecord, Entity>> _appended = new List<KeyValuePair<BlockTableRecord, Entity>>();
        private bool _committed;

        internal Transaction(TransactionManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// The mode is ignored: read and write give the same live object, with none of the open
        /// checks that AutoCAD makes.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (id.IsNull)
                throw new InvalidOperationException("eNullObjectId");
            return id.Database.GetObject(id);
        }

        /// <summary>
        /// Beyond this check nothing is recorded, and add is ignored, whereas AutoCAD adds the
        /// object to the transaction here; undo on abort rests on AppendEntity reporting to the top
        /// transaction.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj.ObjectId.IsNull)
                throw new InvalidOperationException("eNotInDatabase");
        }

        internal void Appended(BlockTableRecord owner, Entity entity)
        {
            _appended.Add(new KeyValuePair<BlockTableRecord, Entity>(owner, entity));
        }

        /// <summary>
        /// A transaction that is not the top one is marked committed without error in this stub,
        /// where AutoCAD requires nested transactions to end in order.
        /// </summary>
        public void Commit()
        {
            _committed = true;
            _manager.End(this);
        }

        public void Dispose()
        {
            if (!_committed)
            {
                // Only entities appended while this was the top transaction are taken out again;
                // changed properties such as Closed or Color stay, unlike AutoCAD, which rolls
                // back every change.
                foreach (var item in Enumerable.Reverse(_appended))
                    item.Key.Remove(item.Value);
            }

            _appended.Clear();
            _manager.End(this);
        }
    }

    public class BlockTable : DBObject
    {
        private readonly Dictionary<string, ObjectId> _records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId this[string key] => _records[key];

        internal void Add(string name, ObjectId id)
        {
            _records.Add(name, id);
        }
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _entities = new List<ObjectId>();

        public static string ModelSpace => "*Model_Space";

        public ObjectId AppendEntity(Entity entity)
        {
            if (!entity.ObjectId.IsNull)
                throw new InvalidOperationException("eAlreadyInDb");
            var id = Database.Add(entity);
            _entities.Add(id);
            Database.TransactionManager.TopTransaction?.Appended(this, entity);
            return id;
        }

        internal void Remove(Entity entity)
        {
            _entities.Remove(entity.ObjectId);
            Database.Remove(entity);
        }

        public IEnumerator<ObjectId> GetEnumerator() => _entities.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Entity : DBObject
    {
        public Color Color { get; set; } = Color.FromColor(System.Drawing.Color.White);

        /// <summary>The DXF name that a selection filter on DxfCode.Start compares.</summary>
        public abstract string DxfName { get; }

        public abstract Extents3d GeometricExtents { get; }

        /// <summary>
        /// Sets only the colour, and to white, where AutoCAD takes the drawing's current colour,
        /// layer, linetype and other settings.
        /// </summary>
        public void SetDatabaseDefaults()
        {
            Color = Color.FromColor(System.Drawing.Color.White);
        }
    }

    /// <summary>Lightweight polyline of straight segments; bulges and widths are not kept.</summary>
    public class Polyline : Entity
    {
        private readonly List<Point2d> _vertices = new List<Point2d>();

        public override string DxfName => "LWPOLYLINE";
        public bool Closed { get; set; }
        public int NumberOfVertices => _vertices.Count;

        /// <summary>One parameter a vertex; a closed polyline has one more, back at its start.</summary>
        public double EndParam => Closed ? _vertices.Count : _vertices.Count - 1;

        public Point3d StartPoint => GetPointAtParameter(0);
        public Point3d EndPoint => GetPointAtParameter(EndParam);

        public override Extents3d GeometricExtents
        {
            get
            {
                if (_vertices.Count == 0)
                    throw new InvalidOperationException("eInvalidExtents");
                return new Extents3d(new Point3d(_vertices.Min(v => v.X), _vertices.Min(v => v.Y), 0),
                    new Point3d(_vertices.Max(v => v.X), _vertices.Max(v => v.Y), 0));
            }
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            _vertices.Insert(index, pt);
        }

        /// <summary>Whole parameters only: the vertex of that number.</summary>
        public Point3d GetPointAtParameter(double value)
        {
            var index = (int)value;
            if (index != value || index < 0 || index > EndParam)
                throw new ArgumentOutOfRangeException(nameof(value), "eInvalidInput");
            var vertex = _vertices[index % _vertices.Count];
            return new Point3d(vertex.X, vertex.Y, 0);
        }

        public override string ToString()
        {
            var points = Enumerable.Range(0, NumberOfVertices).Select(i => _vertices[i].ToString());
            return $"LWPOLYLINE {(ObjectId.IsNull ? "" : Handle + " ")}{(Closed ? "closed" : "open")} {string.Join(" ", points)} color {Color}";
        }
    }

    /// <summary>The view of the drawing window in plan: its centre and size in drawing units.</summary>
    public class ViewTableRecord : DBObject
    {
        public Point2d CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
