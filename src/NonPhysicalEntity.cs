/*
 * A textured quad entity that moves itself by simple integration rather than through the physics
 * world, and can optionally ride on a PhysicalEntity mount. Init builds a unit quad's vertex and
 * index buffers on the graphics device and sets the size to 1 by 1. Update then advances velocity,
 * rotation and position from the elapsed time. World, BoxAABB, BoundingSphere and GetConvexPolygon
 * all derive from the same stored position, rotation and size, with the mount's body supplying a
 * world point when one is set. Render draws the quad's two triangles, and the entity can be
 * written out as save data.
 */
using System;

using System.Collections.Generic;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Box2DX;
using Box2DX.Collision;

namespace ObsaRa
{
    public class NonPhysicalEntity : EntityBase
    {
        /// <summary>
        /// CPU copies of the four corners and six indices, kept after upload because BoxAABB and
        /// GetConvexPolygon read the corner positions.
        /// </summary>
        struct VertexData
        {
            public VertexPositionNormalTexture[] m_axVertices;
            public Int16[] m_aiIndices;
            public VertexBuffer m_xVertexBuffer;
            public IndexBuffer m_xIndexBuffer;
        }
        VertexData m_xVertexData;
        /// <summary>
        /// Motion state integrated by Update, plus the size that scales the unit quad.
        /// </summary>
        struct WorldData
        {
            public Vector2 m_vVelocity;
            public Vector2 m_vAcceleration;
            public Vector2 m_vPosition;
            public float m_fRotation;
            public float m_fRotationVelocity;
            public Vector2 m_vSize;
        }
        WorldData m_xWorldData;

        /// <summary>
        /// When set, the position is expressed relative to this mount's body through
        /// m_vMountOffset, a point in that body's local frame.
        /// </summary>
        public PhysicalEntity m_xMount = null;
        public Box2DX.Common.Vector2 m_vMountOffset;

        void UpdateRotation(float fDeltaTime)
        {
            // Each step scales by 0.001, so a RotationVelocity of 2 over a delta of 500 adds 1
            // radian.
            m_xWorldData.m_fRotation += RotationVelocity * fDeltaTime * 0.001f;
        }
        void UpdateVelocity(float fDeltaTime)
        {
            m_xWorldData.m_vVelocity += m_xWorldData.m_vAcceleration * fDeltaTime * 0.001f;
        }
        void UpdatePosition(float fDeltaTime)
        {
            m_xWorldData.m_vPosition += m_xWorldData.m_vVelocity * fDeltaTime * 0.001f;
        }

        public NonPhysicalEntitySaveData GetNonPhysicalEntitySaveData()
        {
            // A mounted entity saves its position as zero and keeps its place only in
            // m_vMountOffset; an unmounted one saves uint.MaxValue as the mount ID.
            NonPhysicalEntitySaveData xEntityData = new NonPhysicalEntitySaveData()
            {
                m_iID = ID,
                m_sTexture = m_xGame.m_xTextureManager.GetTexture(TextureID).Name,
                m_sName = Name,
                m_uiLayer = Layer,
                m_bRender = Enable,
                m_vVelocity = Velocity,
                m_vAcceleration = Acceleration,
                m_vPosition = m_xMount == null             ? Position : Vector2.Zero,
                m_fRotation = Rotation,
                m_fRotationVelocity = RotationVelocity,
                m_vSize = Size,
                m_eShaderFlag = m_eShaderFlag,
                m_fModifier0 = m_fModifier0,
                m_fModifier1 = m_fModifier1,
                m_fModifier2 = m_fModifier2,
                m_fModifier3 = m_fModifier3,
                m_iMount = m_xMount == null ? uint.MaxValue : m_xMount.ID,
                m_vMountOffset = HelperFunctions.Box2dVector2ToXna(m_vMountOffset)
            };

            return xEntityData;
        }

        /// <summary>
        /// Last transform inputs that World compares against before it rebuilds m_mWorld; they
        /// start at the origin, unit size and no rotation.
        /// </summary>
        private Vector3 m_vOldPosition = Vector3.Zero;
        private Vector3 m_vOldSize = Vector3.One;
        private float m_fOldRotation = 0;
        private Matrix m_mWorld = Matrix.Identity;
        public NonPhysicalEntity()
        {
            Name = "NonPhysicalEntity";
            m_xWorldData.m_vVelocity = new Vector2(0.0f, 0.0f);
            m_xWorldData.m_vAcceleration = new Vector2(0.0f, 0.0f);
            m_xWorldData.m_vPosition = new Vector2(0.0f, 0.0f); ;
            m_xWorldData.m_fRotation = 0.0f;
            m_xWorldData.m_fRotationVelocity = 0.0f;
            // Enabled from construction; the second constructor sets neither Name nor Enable.
            Enable = true;
        }

        public override void Init()
        {
            // Quad first, then Size, then base.Init; CreateQuad uses m_xGraphicsDeviceManager's
            // device to create the buffers.
            CreateQuad();
            Size = new Vector2(1.0f, 1.0f);
            base.Init();
        }

        public override Vector4 BoundingSphere
        {
            get
            {
                // The radius is the larger side, which encloses the quad: a 2 by 1 quad has a
                // half-diagonal of about 1.118 and gets radius 2.
                m_fRadius = MathHelper.Max(m_xWorldData.m_vSize.X, m_xWorldData.m_vSize.Y);
                Vector2 vPos = Position;
                return new Vector4()
                {
                    X = vPos.X,
                    Y = vPos.Y,
                    Z = m_xGame.m_xRenderManager.LayersOffset[Layer],
                    W = m_fRadius
                };            
            }
        }
        public Matrix World
        {
            get
            {
                {
                    Vector3 vPosition = new Vector3();
                    vPosition.X = m_xWorldData.m_vPosition.X;
                    vPosition.Y = m_xWorldData.m_vPosition.Y;
                    // Depth comes from the layer's offset, so Layer has to index within
                    // LayersOffset.
                    vPosition.Z = m_xGame.m_xRenderManager.LayersOffset[Layer];

                    float fRotation = m_xWorldData.m_fRotation;

                    // When mounted, its own position and rotation become offsets, added to the
                    // mount body's world point for m_vMountOffset and to the mount's Rotation.
                    if (m_xMount != null)
                    {
                        Box2DX.Common.Vector2 vMountPosition = m_xMount.Body.GetWorldPoint(m_vMountOffset);
                        vPosition.X += vMountPosition.X;
                        vPosition.Y += vMountPosition.Y;

                        fRotation += m_xMount.Rotation;
                    }

                    Vector3 vSize = new Vector3();
                    vSize.X = m_xWorldData.m_vSize.X;
                    vSize.Y = m_xWorldData.m_vSize.Y;
                    vSize.Z = 1;
                    if (vPosition != m_vOldPosition || fRotation != m_fOldRotation || vSize != m_vOldSize)
                    {
                        // Scale, then rotate about Z, then translate: a corner at (0.5,0.5) with
                        // size (2,1), rotation pi/2 and position (3,0) goes to (1,0.5), then
                        // (-0.5,1), then (2.5,1).
                        m_mWorld = Matrix.CreateScale(vSize) *
                            Matrix.CreateRotationZ(fRotation) *
                            Matrix.CreateTranslation(vPosition);
                    }
                } 
                return m_mWorld;
            }
        }

        /// <summary>
        /// Sets motion state only; the size stays zero until Init sets it to 1 by 1.
        /// </summary>
        public NonPhysicalEntity(Vector2 vPosition, float fRotation, Vector2 vVelocity, Vector2 vAcceleration, float fRotationVelocity)
        {
            m_xWorldData.m_vVelocity = vVelocity;
            m_xWorldData.m_vAcceleration = vAcceleration;
            m_xWorldData.m_vPosition = vPosition;
            m_xWorldData.m_fRotation = fRotation;
            m_xWorldData.m_fRotationVelocity = fRotationVelocity;
        }

        public override Vector2 Velocity
        {
            get
            {
                return m_xWorldData.m_vVelocity;
            }
            set
            {
                m_xWorldData.m_vVelocity = value;
            }
        }
        public override Vector2 Acceleration
        {
            get
            {
                return m_xWorldData.m_vAcceleration;
            }
            set
            {
                m_xWorldData.m_vAcceleration = value;
            }
        }
        public override Vector2 Position
        {
            get
            {
                if (m_xMount == null)
                {
                    return m_xWorldData.m_vPosition;
                }
                else
                {
                    // The mounted position is the mount body's world point for m_vMountOffset,
                    // converted to an XNA vector.
                    return HelperFunctions.Box2dVector2ToXna(m_xMount.Body.GetWorldPoint(m_vMountOffset));
                }
            }
            set
            {
                if (m_xMount == null)
                {
                    m_xWorldData.m_vPosition = value;
                }
                else
                {
                    // Setting a position while mounted stores it as a body-local offset, so the
                    // entity then follows the body as it moves and turns: a body at (5,0),
                    // unrotated, with a value of (6,0) gives offset (1,0).
                    m_vMountOffset = m_xMount.Body.GetLocalPoint(HelperFunctions.XnaVector2ToBox2d(value));
                }
            }
        }
        public override float Rotation
        {
            get
            {
                // Returns only its own rotation; World adds the mount's rotation on top.
                return m_xWorldData.m_fRotation;
            }
            set
            {
                m_xWorldData.m_fRotation = value;
            }
        }
        public override float RotationVelocity
        {
            get
            {
                return m_xWorldData.m_fRotationVelocity;
            }
            set
            {
                m_xWorldData.m_fRotationVelocity = value;
            }
        }

        public override void Update(float fDeltaTime)
        {
            // Velocity is updated before position, so the step moves by the new velocity:
            // acceleration (0,-10) and delta 100 change velocity by -1 in Y, then position by 0.1
            // times the new velocity.
            UpdateVelocity(fDeltaTime);
            UpdateRotation(fDeltaTime);
            UpdatePosition(fDeltaTime);
        }

        public List<Vector2> GetConvexPolygon()
        {
            List<Vector2> axVertices = new List<Vector2>(4);
            for (int i = 0; i < 4; ++i)
            {
                // Each unit corner is scaled by Size, rotated by Rotation, then moved by Position.
                Vector2 vPoint = new Vector2(m_xVertexData.m_axVertices[i].Position.X, m_xVertexData.m_axVertices[i].Position.Y);

                vPoint.X *= Size.X;
                vPoint.Y *= Size.Y;
                vPoint = HelperFunctions.RotatePoint(vPoint, Rotation);
                vPoint += Position;

                axVertices.Add(vPoint);
            }

            // Check to see if we got the correctly ordered points
            if (!HelperFunctions.IsPolygonConvex(axVertices))
            {
                // Reversing flips the winding when the helper rejects the first order; the default
                // corners run clockwise when Y points up.
                axVertices.Reverse();
            }

            return axVertices;
        }
        /// <summary>
        /// Scales then rotates the unit corners, as World does, takes their bounds, then translates;
        /// for a 2 by 1 quad at (3,0) with no rotation that gives (2,-0.5) to (4,0.5).
        /// </summary>
        public override AABB BoxAABB
        {
            get
            {
                SetSize();
                AABB aabb = new AABB();
                Vector2[] point = new Vector2[4];
                for (int i = 0; i < 4; ++i)
                {
                    point[i] = new Vector2(m_xVertexData.m_axVertices[i].Position.X * Size.X, m_xVertexData.m_axVertices[i].Position.Y * Size.Y);

                    point[i] = HelperFunctions.RotatePoint(point[i], Rotation);
                }

                // Bounds are seeded with the first rotated corner and widened by the other three,
                // all about the origin; Position is added afterwards.
                aabb.LowerBound = HelperFunctions.XnaVector2ToBox2d(point[0]);
                aabb.UpperBound = HelperFunctions.XnaVector2ToBox2d(point[0]);
                for (int i = 1; i < 4; ++i)
                {
                    if (aabb.LowerBound.X > point[i].X)
                    {
                        aabb.LowerBound.X = point[i].X;
                    }
                    if (aabb.LowerBound.Y > point[i].Y)
                    {
                        aabb.LowerBound.Y = point[i].Y;
                    }
                    if (aabb.UpperBound.X < point[i].X)
                    {
                        aabb.UpperBound.X = point[i].X;
                    }
                    if (aabb.UpperBound.Y < point[i].Y)
                    {
                        aabb.UpperBound.Y = point[i].Y;
                    }
                }

                aabb.LowerBound.X += Position.X;
                aabb.LowerBound.Y += Position.Y;
                aabb.UpperBound.X += Position.X;
                aabb.UpperBound.Y += Position.Y;
                return aabb;
            }
        }

        public override void Render()
        {
            // Binds this quad's buffers and draws 4 vertices as 2 triangles; this method sets no
            // effect or texture itself.
            m_xGraphicsDeviceManager.GraphicsDevice.SetVertexBuffer(m_xVertexData.m_xVertexBuffer);
            m_xGraphicsDeviceManager.GraphicsDevice.Indices = m_xVertexData.m_xIndexBuffer;
            m_xGraphicsDeviceManager.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
        }

        void CreateQuad()
        {
            m_xVertexData.m_axVertices = new VertexPositionNormalTexture[4];
            m_xVertexData.m_aiIndices = new Int16[6];
            SetDefaultSize();

            // UVs run from (0,0) at the top-left corner to (1,1) at the bottom-right, matching the
            // corner order set in SetDefaultSize.
            m_xVertexData.m_axVertices[0].TextureCoordinate = new Vector2(0, 0);
            m_xVertexData.m_axVertices[1].TextureCoordinate = new Vector2(1, 0);
            m_xVertexData.m_axVertices[2].TextureCoordinate = new Vector2(1, 1);
            m_xVertexData.m_axVertices[3].TextureCoordinate = new Vector2(0, 1);

            for(int i = 0; i < 4; ++i)
                m_xVertexData.m_axVertices[i].Normal = new Vector3(0, 0, -1);
            
            // Triangles 0-1-2 and 0-2-3 split the quad along the diagonal from corner 0 to corner
            // 2.
            m_xVertexData.m_aiIndices[0] = 0;
            m_xVertexData.m_aiIndices[1] = 1;
            m_xVertexData.m_aiIndices[2] = 2;
            m_xVertexData.m_aiIndices[3] = 0;
            m_xVertexData.m_aiIndices[4] = 2;
            m_xVertexData.m_aiIndices[5] = 3;

            // The WriteOnly buffers are filled once here; later size changes act through World's
            // scale, not by rewriting the vertices.
            m_xVertexData.m_xVertexBuffer = new VertexBuffer(m_xGraphicsDeviceManager.GraphicsDevice, typeof(VertexPositionNormalTexture), m_xVertexData.m_axVertices.Length, BufferUsage.WriteOnly);
            m_xVertexData.m_xVertexBuffer.SetData(m_xVertexData.m_axVertices);
            m_xVertexData.m_xIndexBuffer = new IndexBuffer(m_xGraphicsDeviceManager.GraphicsDevice, IndexElementSize.SixteenBits, m_xVertexData.m_aiIndices.Length, BufferUsage.WriteOnly);
            m_xVertexData.m_xIndexBuffer.SetData(m_xVertexData.m_aiIndices);
        }

        public Vector2 Size
        {
            get
            {
                return m_xWorldData.m_vSize;
            }
            set
            {
                // A new size takes effect when World, BoxAABB, BoundingSphere or GetConvexPolygon
                // next read this field.
                m_xWorldData.m_vSize = value;
                SetSize();
            }
        }
        void SetSize()
        {
        }
        void SetDefaultSize()
        {
            // A unit square centred on the origin, so Size gives the full width and height: size
            // (2,1) spans -1 to 1 in X.
            m_xVertexData.m_axVertices[0].Position = new Vector3(-0.5f, 0.5f, 0);
            m_xVertexData.m_axVertices[1].Position = new Vector3(0.5f, 0.5f, 0);
            m_xVertexData.m_axVertices[2].Position = new Vector3(0.5f, -0.5f, 0);
            m_xVertexData.m_axVertices[3].Position = new Vector3(-0.5f, -0.5f, 0);
        }
    }
}
