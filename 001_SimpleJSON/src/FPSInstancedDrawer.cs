/*
 * Sorts combine instances into buckets by block and by material, so meshes near each other can be
 * handled together. RenderGroups maps a block coordinate to a RenderGroup. The block coordinate is
 * found by flooring a position divided by the block size. Each RenderGroup maps a Material to an
 * InstanceGroup, which is created on first request. Adding an instance goes from position to block
 * group to material group, and with grouping turned off every call makes a fresh group under a
 * counter key instead. Point3 is the short-based integer coordinate used for both positions and
 * block keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

internal class RenderGroup : Dictionary<Material, InstanceGroup>
{
    public Point3 MyBlock;

    public RenderGroup() : base()
    {

    }

    /// <summary>
    /// Returns the existing group for the material or inserts a new one, so callers never get null.
    /// </summary>
    public InstanceGroup Get(Material material)
    {
        InstanceGroup group;
        if (!this.TryGetValue(material, out group))
        {
            this[material] = new InstanceGroup(material, true);
        }
        return this[material];
    }

    public void Add(Material material, CombineInstance instance)
    {
        Get(material).Add(instance);
    }
}

internal class RenderGroups : Dictionary<Point3, RenderGroup>
{
    private int _blockSize;
    /// <summary>
    /// Counts the groups created; in no-grouping mode it also supplies the (n, n, n) key for each
    /// new group.
    /// </summary>
    private int groupCount;
    private bool noGrouping;

    public RenderGroups(int blockSize = 10, bool nogroup = false)
        : base()
    {
        noGrouping = nogroup;
        _blockSize = blockSize;
    }

    public float BlockSize
    {
        get { return _blockSize; }
    }

    /// <summary>
    /// Each axis is divided by the float block size and floored, so negatives round down: with size
    /// 10, X = 25 gives 2 and X = -5 gives -1.
    /// </summary>
    public Point3 PositionToBlock(Point3 position)
    {
        return new Point3(
            (short)Mathf.FloorToInt(position.X / BlockSize),
            (short)Mathf.FloorToInt(position.Y / BlockSize),
            (short)Mathf.FloorToInt(position.Z / BlockSize));
    }

    public RenderGroup Get(Point3 position)
    {
        Point3 block = PositionToBlock(position);
        RenderGroup group;
        // In this mode every call builds a new group, even for a block already seen, so repeated
        // adds never share a group.
        if (noGrouping)
        {
            groupCount = groupCount + 1;
            group = new RenderGroup();
            group.MyBlock = block;
            this[new Point3(groupCount, groupCount, groupCount)] = group;
        }
        else
        {
            if (!this.TryGetValue(block, out group))
            {
                groupCount = groupCount + 1;
                group = new RenderGroup();
                group.MyBlock = block;
                this[block] = group;
            }
        }
        return group;
    }

    public void Add(Point3 position, CombineInstance instance, Material material)
    {
        Get(position).Add(material, instance);
    }
}

internal class RenderedMesh
{
    public Mesh Mesh;
    public Mesh LODMesh;
    public Material Material;
    public Bounds MeshBounds;
    public Point3 Center;

    public RenderedMesh(Mesh mesh, Mesh lodMesh, Material material, Point3 center)
    {
        Center = center;
        Mesh = mesh;
        LODMesh = lodMesh;
        Material = material;
    }
}
[System.Serializable]
public struct Point3
{
    public short X;
    public short Y;
    public short Z;

    public Point3(short x, short y, short z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <summary>
    /// Casting keeps only the low 16 bits, so values outside the short range do not survive.
    /// </summary>
    public Point3(int x, int y, int z)
    {
        X = (short)x;
        Y = (short)y;
        Z = (short)z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3(X, Y, Z);
    }

    /// <summary>
    /// Each component is rounded to the nearest integer before the cast to short.
    /// </summary>
    public static Point3 FromVector(Vector3 vector)
    {

        return new Point3(
            (short)Mathf.RoundToInt(vector.x),
            (short)Mathf.RoundToInt(vector.y),
            (short)Mathf.RoundToInt(vector.z)
        );
    }
}
