/*
 * Builds a binary tree of UID ranges so the whole RDM UID space can be walked by repeatedly
 * halving it. The root spans the minimum to the maximum UID. Each child is created lazily the
 * first time its half is visited, then cached. The walk picks the left child before the right and
 * steps down one level per call. Callers mark the nodes they have finished. Once both children of
 * a node are finished, the node marks itself finished and the walk climbs back toward the root.
 */
using QuataNex.Common.Protocols.E120.Payloads;

using System;





namespace QuataNex.Common.Protocols.E120
{
    public class RdmUidGraphNode:IDisposable{
        public RdmUid Lower { get; private set; }

        public RdmUid Upper { get; private set; }



        public RdmUidGraphNode Above{ get; private set; }

        public RdmUidGraphNode Left { get; private set; }
        public RdmUidGraphNode Right { get; private set; }


        public int Depth { get; private set; }
        public int Retries { get; set; }


        public bool SearchComplete { get; set; } = false;

        /// <summary>
        /// The span is Upper minus Lower, returned as object, so a node covering a single UID has
        /// range 0.
        /// </summary>
        public object Range { get { return Upper.GetValue() - Lower.GetValue(); } }



        public RdmUidGraphNode():this(RdmUid.MinimumUid, RdmUid.MaximumUid, null)
        {
            

        }

        public RdmUidGraphNode(RdmUid lower, RdmUid upper,RdmUidGraphNode parent=null)
        {
            Lower = lower;
            Upper = upper;
            Above = parent;

            // The root has depth 0 and each child has one more than its parent.
            Depth = Above?.Depth + 1 ?? 0;
        }



        public RdmUidGraphNode MoveToNextIncompleteNode()
        {
            if (SearchComplete)
            {
                if (Above != null)
                    return Above.MoveToNextIncompleteNode();
                else
                    return this;
            }


            // A missing child is created on the spot, and an existing incomplete child is returned
            // as it is, so each call moves down only one level.
            if (Left == null)
                return MoveDown(false);


            if (!Left.SearchComplete)
                return MoveDown(false);


            if (Right == null)
                return MoveDown(true);



            if (!Right.SearchComplete)
                return MoveDown(true);


            // With both halves finished this range is finished too, and recursing then climbs to
            // the parent. A finished node with no parent returns itself, which shows the whole
            // tree is done.
            SearchComplete = true;
            return MoveToNextIncompleteNode();
        }

        /// <summary>
        /// Chooses a child by the same rule but leaves this node unchanged: when both children are
        /// finished it returns null instead of marking completion and climbing.
        /// </summary>
        public RdmUidGraphNode MoveDown()
        {

            if (Left == null)
                return MoveDown(false);


            if (!Left.SearchComplete)
                return MoveDown(false);


            if (Right == null)
                return MoveDown(true);



            if (!Right.SearchComplete)
                return MoveDown(true);


            return null;
        }




        


        public RdmUidGraphNode MoveDown(bool Direction)
        {
            //false for left;
            //true for right;

            if (Direction)
            {
                if (Right != null)
                    return Right;
            }
            else
            {
                if (Left != null)
                    return Left;
            }

            

            var lower = Lower.GetValue();
            var upper = Upper.GetValue();

            // A single-UID range cannot split, so no child is made and null is returned.
            // MoveToNextIncompleteNode passes that null on for an unfinished leaf.
            if (lower == upper)
                return null;

            // Both halves share the midpoint when the span is even; otherwise they meet at
            // adjacent values. Example: 0..10 splits into left 0..5 and right 5..10.
            if (Direction)
                lower = lower + (upper - lower + 1) / 2;
            else
                upper = lower + (upper - lower) / 2;



            var newNode = new RdmUidGraphNode(new RdmUid(lower), new RdmUid(upper), this);

            if (Direction)
                Right = newNode;
            else
                Left = newNode;

            return newNode;
        }

        /// <summary>
        /// Disposes the subtree depth-first and clears the parent link, so the tree's nodes no
        /// longer reference one another.
        /// </summary>
        public void Dispose()
        {
            Left?.Dispose();
            Right?.Dispose();

            Left = null;
            Right = null;
            Above = null;
        }
    }
}
