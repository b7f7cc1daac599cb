/*
 * Owns the Box2D world and every game entity, giving each a sequential ID and keeping it both in a
 * list, which sets update and render order, and in a map for lookup by ID. Init must run first,
 * since it creates the world and registers the two entity creators. Each Update steps physics,
 * then updates entities, then destroys the ones flagged through Remove, so deletion never disturbs
 * the update loop. Saving and loading work through IDs: bodies carry their PhysicalEntity as user
 * data and joints carry their def, which GetJointSaveData reads back and CreateJoints sets, while
 * the save-data CreateEntity overloads restore saved IDs and keep the counter past them.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Box2DX.Dynamics;
using Box2DX.Collision;
#endregion

namespace ObsaRa
{
    public class EntityManager
    {
        /// <summary>
        /// Created by Init; every body and joint the manager makes lives in this world.
        /// </summary>
        public Box2DX.Dynamics.World m_xB2World;
        public Game1 m_xGame;
        /// <summary>
        /// Sets the iteration order for Update, Clear and rendering, and holds the same entities as
        /// m_axEntityMap.
        /// </summary>
        private List<EntityBase> m_axEntityList = new List<EntityBase>();
        /// <summary>
        /// Lookup by ID; its indexer throws KeyNotFoundException for an unknown ID, so Get(uint)
        /// and Remove need a live ID.
        /// </summary>
        private Dictionary<uint, EntityBase> m_axEntityMap = new Dictionary<uint, EntityBase>();
        /// <summary>
        /// Scratch list reused by DeleteFlaggedObjects and emptied at the end of each pass.
        /// </summary>
        private List<EntityBase> m_axFlaggedEntities = new List<EntityBase>();
        public Factory<EntityBase> m_xEntityFactory = new Factory<EntityBase>();
        /// <summary>
        /// Next ID that Add hands out. Clear resets it to 0 and the save-data loaders raise it past
        /// any restored ID, so a later Add does not collide in the map.
        /// </summary>
        private uint m_uiIDCounter = 0;

        /// <summary>
        /// Must be called before any other member, since Update, Clear, Add and every CreateEntity
        /// use the world or game it sets.
        /// </summary>
        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
            CreateBox2DWorld();
            RegCreators();
        }
        /// <summary>
        /// The names registered here are the keys under which m_xEntityFactory builds
        /// NonPhysicalEntity and PhysicalEntity.
        /// </summary>
        private void RegCreators()
        {
            m_xEntityFactory.RegCreator("NonPhysicalEntity", new Creator<NonPhysicalEntity, EntityBase>());
            m_xEntityFactory.RegCreator("PhysicalEntity", new Creator<PhysicalEntity, EntityBase>());
        }
        private void CreateBox2DWorld()
        {
            // World bounds reach 1,000,000 in each direction on both axes, gravity pulls 17.5
            // along negative Y, and doSleep lets resting bodies sleep.
            AABB worldAABB;
            worldAABB.LowerBound = new Box2DX.Common.Vector2(-1000000.0f, -1000000.0f);
            worldAABB.UpperBound = new Box2DX.Common.Vector2(1000000.0f, 1000000.0f);
            Box2DX.Common.Vector2 gravity = new Box2DX.Common.Vector2(0.0f, -17.5f);
            bool doSleep = true;
            m_xB2World = new World(worldAABB, gravity, doSleep);
        }

        public List<EntityBase> GetAllEntities()
        {
            // Returns the live list, not a copy, so a caller that adds or removes entities while
            // iterating it changes the manager's own order.
            return m_axEntityList;
        }
        public void EnableAll(bool bCondition)
        {
            // Sets Enable on each entity in the list, including any already flagged for deletion
            // this frame.
            for (int i = 0; i < m_axEntityList.Count; ++i)
            {
                m_axEntityList[i].Enable = bCondition;
            }
        }
        /// <summary>
        /// Builds a new list on every call by type-testing each entity; its order follows
        /// m_axEntityList.
        /// </summary>
        public List<PhysicalEntity> GetAllPhysicalEntities()
        {
            List<PhysicalEntity> axRet = new List<PhysicalEntity>();
            for (int i = 0; i < m_axEntityList.Count; ++i)
            {
                PhysicalEntity xPhysicalEntity = m_axEntityList[i] as PhysicalEntity;

                if (xPhysicalEntity != null)
                {
                    axRet.Add(xPhysicalEntity);
                }
            }
            return axRet;
        }
        /// <summary>
        /// Walks the world's joint list and records distance, revolute and prismatic joints,
        /// skipping any other type. Each joint's settings come from the def stored in its UserData
        /// by CreateJoints, and its body IDs come from the PhysicalEntity stored as body user data
        /// by CreateEntity, so both links must exist for every joint of these types.
        /// </summary>
        public JointSaveData GetJointSaveData()
        {
            JointSaveData xJointSaveData = new JointSaveData();
            Joint xJoint = m_xB2World.GetJointList();

            while (xJoint != null)
            {
                JointType eJointType = xJoint.GetType();
                if (eJointType == JointType.DistanceJoint)
                {
                    DistanceJoint xDistanceJoint = xJoint as DistanceJoint;
                    DistanceJointDef xDef = xDistanceJoint.UserData as DistanceJointDef;
                    DistanceJointSaveData xDistJointSave = new DistanceJointSaveData();
                    PhysicalEntity xPE1 = xDistanceJoint.GetBody1().GetUserData() as PhysicalEntity;
                    PhysicalEntity xPE2 = xDistanceJoint.GetBody2().GetUserData() as PhysicalEntity;
                    
                // Anchors are taken from the def's local anchors, so they stay valid wherever the
                // bodies have moved since the joint was made.
                xDistJointSave.m_iBodyID1 = xPE1.ID;
                xDistJointSave.m_iBodyID2 = xPE2.ID;
                xDistJointSave.m_bCollideConnected = xDef.CollideConnected;
                    xDistJointSave.m_fDampingRatio = xDef.DampingRatio;
                    xDistJointSave.m_fFrequencyHz = xDef.FrequencyHz;
                xDistJointSave.m_vAnchor1 = HelperFunctions.Box2dVector2ToXna(xDef.LocalAnchor1);
                xDistJointSave.m_vAnchor2 = HelperFunctions.Box2dVector2ToXna(xDef.LocalAnchor2);
                    xDistJointSave.m_fLength = xDef.Length;
                    xJointSaveData.m_axDistanceJoints.Add(xDistJointSave);
                }
            else if (eJointType == JointType.RevoluteJoint)
            {
                RevoluteJoint xJnt = xJoint as RevoluteJoint;
                RevoluteJointDef xDef = xJnt.UserData as RevoluteJointDef;
                RevoluteJointSaveData xRevJointSave = new RevoluteJointSaveData();
                PhysicalEntity xPE1 = xJnt.GetBody1().GetUserData() as PhysicalEntity;
                PhysicalEntity xPE2 = xJnt.GetBody2().GetUserData() as PhysicalEntity;

                    xRevJointSave.m_bCollideConnected = xDef.CollideConnected;
                    xRevJointSave.m_bEnableLimit = xDef.EnableLimit;
                    xRevJointSave.m_bEnableMotor = xDef.EnableMotor;
                    xRevJointSave.m_fLowerAngle = xDef.LowerAngle;
                    xRevJointSave.m_fMaxMotorTorque = xDef.MaxMotorTorque;
                    xRevJointSave.m_fMotorSpeed = xDef.MotorSpeed;
                    xRevJointSave.m_fReferenceAngle = xDef.ReferenceAngle;
                    xRevJointSave.m_fUpperAngle = xDef.UpperAngle;
                    xRevJointSave.m_iBodyID1 = xPE1.ID;
                    xRevJointSave.m_iBodyID2 = xPE2.ID;
                xRevJointSave.m_vAnchor1 = HelperFunctions.Box2dVector2ToXna(xDef.LocalAnchor1);
                xRevJointSave.m_vAnchor2 = HelperFunctions.Box2dVector2ToXna(xDef.LocalAnchor2);
                xJointSaveData.m_axRevoluteJoints.Add(xRevJointSave);
            }
            else if (eJointType == JointType.PrismaticJoint)
            {
                PrismaticJoint xJnt = xJoint as PrismaticJoint;
                PrismaticJointDef xDef = xJnt.UserData as PrismaticJointDef;
                PrismaticJointSaveData xPriJointSave = new PrismaticJointSaveData();
                PhysicalEntity xPE1 = xJnt.GetBody1().GetUserData() as PhysicalEntity;
                PhysicalEntity xPE2 = xJnt.GetBody2().GetUserData() as PhysicalEntity;

                    xPriJointSave.m_bCollideConnected = xDef.CollideConnected;
                    xPriJointSave.m_bEnableLimit = xDef.EnableLimit;
                    xPriJointSave.m_bEnableMotor = xDef.EnableMotor;
                    xPriJointSave.m_fLowerTranslation = xDef.LowerTranslation;
                    xPriJointSave.m_fMaxMotorForce = xDef.MaxMotorForce;
                    xPriJointSave.m_fMotorSpeed = xDef.MotorSpeed;
                    xPriJointSave.m_fReferenceAngle = xDef.ReferenceAngle;
                    xPriJointSave.m_fUpperTranslation = xDef.UpperTranslation;
                // Only the first body's local axis is saved, and CreateJoints writes it back to
                // LocalAxis1.
                xPriJointSave.m_vAxis = HelperFunctions.Box2dVector2ToXna(xDef.LocalAxis1);
                    xPriJointSave.m_iBodyID1 = xPE1.ID;
                    xPriJointSave.m_iBodyID2 = xPE2.ID;
                xPriJointSave.m_vAnchor1 = HelperFunctions.Box2dVector2ToXna(xDef.LocalAnchor1);
                xPriJointSave.m_vAnchor2 = HelperFunctions.Box2dVector2ToXna(xDef.LocalAnchor2);
                    xJointSaveData.m_axPrismaticJoints.Add(xPriJointSave);
                }
                xJoint = xJoint.GetNext();
            }
            return xJointSaveData;
        }
        public Box2DX.Dynamics.Body CreateBox2DBody(Box2DX.Dynamics.BodyDef xBodyDef)
        {
            return m_xB2World.CreateBody(xBodyDef);
        }
        /// <summary>
        /// fDeltaTime is in milliseconds, so 16 ms becomes a 0.016 s step with 10 solver
        /// iterations. Entities update after the step so they read this frame's body positions, and
        /// flagged entities are removed only after every entity has updated.
        /// </summary>
        public void Update(float fDeltaTime)
        {
            m_xB2World.Step(fDeltaTime * 0.001f, 10);

            for (int i = 0; i < m_axEntityList.Count; ++i)
            {
                EntityBase xEntity = m_axEntityList[i];

                xEntity.Update(fDeltaTime);
            }
            DeleteFlaggedObjects();
        }
        public List<EntityBase> GetEntitiesToRender()
        {
            return m_axEntityList;
        }
        /// <summary>
        /// Destroys every entity, clears both collections, restarts IDs at 0 and removes the lights
        /// from the render manager's basic effect.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_axEntityList.Count; ++i)
            {
                m_axEntityList[i].Destroy();
            }
            m_axEntityList.Clear();
            m_axEntityMap.Clear();
            m_uiIDCounter = 0;
            m_xGame.m_xRenderManager.m_xBasicEffect.ClearLights();
            // Runs one 50 ms Update on the now empty manager, which steps the world by 0.05 s and
            // runs the deletion pass.
            Update(50.0f);
        }
        /// <summary>
        /// ID and game references are set before Init, so an entity's Init can use them.
        /// Dictionary.Add throws if the ID is already mapped.
        /// </summary>
        public void Add(EntityBase xEntity)
        {
            xEntity.ID = m_uiIDCounter;
            xEntity.m_xGame = m_xGame;
            xEntity.m_xGraphicsDeviceManager = m_xGame.m_xGraphicsDeviceManager;
            m_axEntityList.Add(xEntity);
            m_axEntityMap.Add(m_uiIDCounter, xEntity);
            ++m_uiIDCounter;
            xEntity.Init();
        }
        /// <summary>
        /// Only flags the entity; it stays in the list and is destroyed at the end of the next
        /// Update. An unknown ID throws.
        /// </summary>
        public void Remove(uint uiID)
        {
            m_axEntityMap[uiID].SafeDelete = true;
        }
        /// <summary>
        /// Flagged entities are collected first and removed in a second pass, because removing from
        /// m_axEntityList while indexing through it would skip the element after each removal.
        /// </summary>
        private void DeleteFlaggedObjects()
        {
            for (int i = 0; i < m_axEntityList.Count; ++i)
            {
                var entity = m_axEntityList[i];
                if (entity.SafeDelete)  
                {
                    m_axFlaggedEntities.Add(entity);
                }
            }
            for (int i = 0; i < m_axFlaggedEntities.Count; ++i)
            {
                var entity = m_axFlaggedEntities[i];
                entity.Destroy();
                m_axEntityList.Remove(entity);
                m_axEntityMap.Remove(entity.ID);
            }
            m_axFlaggedEntities.Clear();
        }

        public EntityBase Get(uint uiID)
        {
            return m_axEntityMap[uiID];
        }
        /// <summary>
        /// Linear search by name that returns the first match in list order, or null when none
        /// matches.
        /// </summary>
        public EntityBase Get(string sName)
        {
            for (int i = 0; i < m_axEntityList.Count; ++i)
            {
                if (m_axEntityList[i].Name == sName)
                {
                    return m_axEntityList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Goes through Add, so the new T gets the next counter ID and its Init runs before the
        /// world step below.
        /// </summary>
        public T CreateEntity<T>() where T: EntityBase, new()
        {
            T xObj = new T();
            Add(xObj);

            //Needed for Entities using physics to receive position information that same frame
            m_xB2World.Step(0.0f, 1);
            return xObj;
        }
        /// <summary>
        /// Splits the outline into convex pieces and builds one body at the origin with a shape per
        /// piece, so the given vertices act as world coordinates. iGroupIndex goes into each
        /// shape's collision filter.
        /// </summary>
        public PhysicalEntity CreateEntity(List<Vector2> avVertices,
                                              float fDensity, float fFriction, float fRestitution, bool bSleep, short iGroupIndex)
        {
            var axConvexPolygons = HelperFunctions.SplitConcavePolygon(avVertices);
            Box2DX.Dynamics.Body xBody = null;
            List<Box2DX.Collision.PolygonDef> axPolygons = new List<Box2DX.Collision.PolygonDef>(axConvexPolygons.Count);

            foreach (var avConvexPolygon in axConvexPolygons)
            {
                var xPoly = new Box2DX.Collision.PolygonDef();
                xPoly.VertexCount = avConvexPolygon.Count;
                int j = 0;
                // Copies the vertices in reverse, which reverses their winding: for a piece a, b,
                // c, Vertices becomes c, b, a.
                for (int i = avConvexPolygon.Count - 1; i > -1; i--)
                {
                    xPoly.Vertices[i] = HelperFunctions.XnaVector2ToBox2d(avConvexPolygon[j]);
                    ++j;
                }
                xPoly.Density = fDensity;
                xPoly.Friction = fFriction;
                xPoly.Restitution = fRestitution;
                xPoly.Filter.GroupIndex = iGroupIndex;
                axPolygons.Add(xPoly);
            }
            
                Box2DX.Dynamics.BodyDef xBodyDef = new Box2DX.Dynamics.BodyDef();
                xBodyDef.Position.Set(0.0f, 0.0f);
                xBodyDef.AllowSleep = true;
                xBodyDef.IsSleeping = bSleep;

                xBody = CreateBox2DBody(xBodyDef);

                foreach (var xPoly in axPolygons)
                {
                    xBody.CreateShape(xPoly);
                }
                // Mass is computed from the shapes' density only after all of them exist.
                xBody.SetMassFromShapes();

                
                // The body is linked to its entity both ways, as Body on the entity and the entity
                // as body user data, which GetJointSaveData needs to find body IDs.
                PhysicalEntity xRet = CreateEntity<PhysicalEntity>();
                xRet.Body = xBody;
                xRet.m_fDensity = fDensity;
                // Stores the caller's unsplit outline list itself, not a copy.
                xRet.m_avVertices = avVertices;
                xBody.SetUserData(xRet);
                    
                return xRet;
            
        }
        /// <summary>
        /// Same as the overload above, except that the shapes' collision filter keeps its default
        /// group.
        /// </summary>
        public PhysicalEntity CreateEntity(List<Vector2> avVertices,
                                                              float fDensity, float fFriction, float fRestitution, bool bSleep)
        {
            var axConvexPolygons = HelperFunctions.SplitConcavePolygon(avVertices);
            Box2DX.Dynamics.Body xBody = null;
            List<Box2DX.Collision.PolygonDef> axPolygons = new List<Box2DX.Collision.PolygonDef>(axConvexPolygons.Count);

            foreach (var avConvexPolygon in axConvexPolygons)
            {
                var xPoly = new Box2DX.Collision.PolygonDef();
                xPoly.VertexCount = avConvexPolygon.Count;
                int j = 0;
                for (int i = avConvexPolygon.Count - 1; i > -1; i--)
                {
                    // Reverses each piece's winding, exactly as in the overload above.
                    xPoly.Vertices[i] = HelperFunctions.XnaVector2ToBox2d(avConvexPolygon[j]);
                    ++j;
                }
                xPoly.Density = fDensity;
                xPoly.Friction = fFriction;
                xPoly.Restitution = fRestitution;
                axPolygons.Add(xPoly);
            }
            
                Box2DX.Dynamics.BodyDef xBodyDef = new Box2DX.Dynamics.BodyDef();
                xBodyDef.Position.Set(0.0f, 0.0f);
                xBodyDef.AllowSleep = true;
                xBodyDef.IsSleeping = bSleep;

                xBody = CreateBox2DBody(xBodyDef);

                foreach (var xPoly in axPolygons)
                {
                    xBody.CreateShape(xPoly);
                }
                xBody.SetMassFromShapes();

                
                PhysicalEntity xRet = CreateEntity<PhysicalEntity>();
                xRet.Body = xBody;
                xRet.m_fDensity = fDensity;
                xRet.m_avVertices = avVertices;
                xBody.SetUserData(xRet);
                    
                return xRet;
            
        }
        /// <summary>
        /// Restores a NonPhysicalEntity from save data. When the saved ID is free it is kept,
        /// bypassing Add, and the counter is raised past it: with counter 3 and saved ID 7 the
        /// counter becomes 8, while a counter of 10 stays 10. When the ID is taken, a new entity
        /// with the next counter ID is made instead.
        /// </summary>
        public NonPhysicalEntity CreateEntity(NonPhysicalEntitySaveData xSaveData)
        {
            NonPhysicalEntity xRet;
            if (xSaveData.m_iID >= 0 && !m_axEntityMap.ContainsKey(xSaveData.m_iID)) // Create new
            {
                xRet = new NonPhysicalEntity();
                xRet.ID = xSaveData.m_iID;
                xRet.Name = xSaveData.m_sName;
                xRet.m_xGame = m_xGame;
                xRet.m_xGraphicsDeviceManager = m_xGame.m_xGraphicsDeviceManager;
                m_axEntityList.Add(xRet);
                m_axEntityMap.Add(xRet.ID, xRet);
                if (m_uiIDCounter <= xSaveData.m_iID)
                {
                    m_uiIDCounter = xSaveData.m_iID+1;
                }
                xRet.Init();
            }
            else // Create a new proper one
            {
                xRet = CreateEntity<NonPhysicalEntity>();
            }

            {
                // A texture name that the texture manager cannot resolve leaves TextureID at 0.
                Texture xTexture = m_xGame.m_xTextureManager.GetTexture(xSaveData.m_sTexture);
                if (xTexture != null)
                {
                   xRet.TextureID = xTexture.ID;
                }
                else
                {
                    xRet.TextureID = 0;
                }
            }
            xRet.Name = xSaveData.m_sName;
            xRet.Layer = xSaveData.m_uiLayer;
            xRet.Enable = xSaveData.m_bRender;
            xRet.Velocity = xSaveData.m_vVelocity;
            xRet.Acceleration = xSaveData.m_vAcceleration;
            xRet.Position = xSaveData.m_vPosition;
            xRet.Rotation = xSaveData.m_fRotation;
            xRet.RotationVelocity = xSaveData.m_fRotationVelocity;
            xRet.Size = xSaveData.m_vSize;
            xRet.m_eShaderFlag = xSaveData.m_eShaderFlag;
            xRet.m_fModifier0 = xSaveData.m_fModifier0;
            xRet.m_fModifier1 = xSaveData.m_fModifier1;
            xRet.m_fModifier2 = xSaveData.m_fModifier2;
            xRet.m_fModifier3 = xSaveData.m_fModifier3;
            // The mount resolves only if an entity with that ID already exists, so mounts must be
            // loaded before the entities riding them; a non-physical entity at that ID also gives
            // null.
            xRet.m_xMount = m_axEntityMap.ContainsKey(xSaveData.m_iMount) ? Get(xSaveData.m_iMount) as PhysicalEntity : null;
            xRet.m_vMountOffset = HelperFunctions.XnaVector2ToBox2d(xSaveData.m_vMountOffset);

            return xRet;
        }
        /// <summary>
        /// Uses the same ID handling as the NonPhysicalEntity overload. The body is rebuilt from
        /// the saved convex pieces rather than by splitting m_avVertices again, and is placed at
        /// the saved position and angle, so its vertices are local to the body.
        /// </summary>
        public PhysicalEntity CreateEntity(PhysicalEntitySaveData xSaveData)
        {
            PhysicalEntity xRet;
            if (xSaveData.m_iID >= 0 && !m_axEntityMap.ContainsKey(xSaveData.m_iID)) // Create new
            {
                xRet = new PhysicalEntity();
                xRet.ID = xSaveData.m_iID;
                xRet.Name = xSaveData.m_sName;
                xRet.m_xGame = m_xGame;
                xRet.m_xGraphicsDeviceManager = m_xGame.m_xGraphicsDeviceManager;
                m_axEntityList.Add(xRet);
                m_axEntityMap.Add(xRet.ID, xRet);
                if (m_uiIDCounter <= xSaveData.m_iID)
                {
                    m_uiIDCounter = xSaveData.m_iID + 1;
                }
                xRet.Init();
            }
            else // Create a new proper one
            {
                xRet = CreateEntity<PhysicalEntity>();
            }

            {
                Texture xTexture = m_xGame.m_xTextureManager.GetTexture(xSaveData.m_sTexture);
                if (xTexture != null)
                {
                    xRet.TextureID = xTexture.ID;
                }
                else
                {
                    xRet.TextureID = 0;
                }
            }
                xRet.Name = xSaveData.m_sName;
                xRet.Layer = xSaveData.m_uiLayer;
                xRet.Enable = xSaveData.m_bRender;
                xRet.m_fDensity = xSaveData.m_fDensity;
                xRet.m_avVertices = xSaveData.m_avVertices;

                List<PolygonDef> axPolys = new List<PolygonDef>();
                // m_aiVertexCount[i] decides how many vertices of piece i are copied; they are
                // copied in stored order, with no reversal.
                for (int i = 0; i < xSaveData.m_aaxVertices.Count; ++i)
                {
                    var xPoly = new PolygonDef();
                    xPoly.Density = xSaveData.m_fDensity;
                    // The saved filter data is applied whole, so collision groups and categories
                    // survive the round trip.
                    xPoly.Filter = xSaveData.m_xFilterData;
                    xPoly.Friction = xSaveData.m_fFriction;
                    xPoly.Restitution = xSaveData.m_fRestitution;
                    xPoly.VertexCount = xSaveData.m_aiVertexCount[i];
                    xPoly.Vertices = new Box2DX.Common.Vector2[xPoly.VertexCount];
                    for (int j = 0; j < xPoly.VertexCount; ++j)
                    {
                        xPoly.Vertices[j].X = xSaveData.m_aaxVertices[i][j].X;
                        xPoly.Vertices[j].Y = xSaveData.m_aaxVertices[i][j].Y;
                    }
                    axPolys.Add(xPoly);
                }

                BodyDef xBodyDef = new BodyDef();
                xBodyDef.AllowSleep = true;
                xBodyDef.IsSleeping = xSaveData.m_bSleep;
                xBodyDef.Position = HelperFunctions.XnaVector2ToBox2d(xSaveData.m_vPosition);
                xBodyDef.Angle = xSaveData.m_fAngle;

                var xBody = CreateBox2DBody(xBodyDef);
                for (int i = 0; i < axPolys.Count; ++i)
                {
                    xBody.CreateShape(axPolys[i]);
                }
                // Mass is computed only after every saved piece has been added as a shape.
                xBody.SetMassFromShapes();
                
                // Linked both ways, as in the outline overloads, so this body's joints can be
                // saved again.
                xRet.Body = xBody;
                xBody.SetUserData(xRet);

                xRet.TextureSize = xSaveData.m_vTextureSize;
                xRet.TextureOffset = xSaveData.m_vTextureOffset;
           
            return xRet;
        }
        /// <summary>
        /// Bodies are looked up by saved entity IDs, so all PhysicalEntity save data must be loaded
        /// first; a missing ID throws in Get, and a non-physical entity throws on the cast. Each
        /// new joint gets its def as UserData, which is what GetJointSaveData reads, so saving and
        /// loading form a round trip.
        /// </summary>
        public void CreateJoints(JointSaveData xJointSaveData)
        {
            foreach (DistanceJointSaveData xDistSave in xJointSaveData.m_axDistanceJoints)
            {
                DistanceJointDef xDef = new DistanceJointDef();
                Body xBody1 = ((PhysicalEntity)Get(xDistSave.m_iBodyID1)).Body;
                Body xBody2 = ((PhysicalEntity)Get(xDistSave.m_iBodyID2)).Body;

                xDef.DampingRatio = xDistSave.m_fDampingRatio;
                xDef.FrequencyHz = xDistSave.m_fFrequencyHz;
                xDef.CollideConnected = xDistSave.m_bCollideConnected;
                xDef.Body1 = xBody1;
                xDef.Body2 = xBody2;
                xDef.LocalAnchor1 = HelperFunctions.XnaVector2ToBox2d(xDistSave.m_vAnchor1);
                xDef.LocalAnchor2 = HelperFunctions.XnaVector2ToBox2d(xDistSave.m_vAnchor2);
                xDef.Length = xDistSave.m_fLength;
                DistanceJoint xNewDistJoint = (DistanceJoint)m_xB2World.CreateJoint(xDef);
                xNewDistJoint.UserData = xDef;
            }

            foreach (RevoluteJointSaveData xRevSave in xJointSaveData.m_axRevoluteJoints)
            {
                RevoluteJointDef xDef = new RevoluteJointDef();
                Body xBody1 = ((PhysicalEntity)Get(xRevSave.m_iBodyID1)).Body;
                Body xBody2 = ((PhysicalEntity)Get(xRevSave.m_iBodyID2)).Body;

                xDef.Body1 = xBody1;
                xDef.Body2 = xBody2;
                xDef.CollideConnected = xRevSave.m_bCollideConnected;
                xDef.EnableLimit = xRevSave.m_bEnableLimit;
                xDef.EnableMotor = xRevSave.m_bEnableMotor;
                xDef.LocalAnchor1 = HelperFunctions.XnaVector2ToBox2d(xRevSave.m_vAnchor1);
                xDef.LocalAnchor2 = HelperFunctions.XnaVector2ToBox2d(xRevSave.m_vAnchor2);
                xDef.LowerAngle = xRevSave.m_fLowerAngle;
                xDef.MaxMotorTorque = xRevSave.m_fMaxMotorTorque;
                xDef.MotorSpeed = xRevSave.m_fMotorSpeed;
                xDef.ReferenceAngle = xRevSave.m_fReferenceAngle;
                xDef.UpperAngle = xRevSave.m_fUpperAngle;
                RevoluteJoint xNewRevJoint = (RevoluteJoint)m_xB2World.CreateJoint(xDef);
                xNewRevJoint.UserData = xDef;
            }

            foreach (PrismaticJointSaveData xPriSave in xJointSaveData.m_axPrismaticJoints)
            {
                PrismaticJointDef xDef = new PrismaticJointDef();
                Body xBody1 = ((PhysicalEntity)Get(xPriSave.m_iBodyID1)).Body;
                Body xBody2 = ((PhysicalEntity)Get(xPriSave.m_iBodyID2)).Body;

                xDef.Body1 = xBody1;
                xDef.Body2 = xBody2;
                xDef.CollideConnected = xPriSave.m_bCollideConnected;
                xDef.EnableLimit = xPriSave.m_bEnableLimit;
                xDef.EnableMotor = xPriSave.m_bEnableMotor;
                xDef.LocalAnchor1 = HelperFunctions.XnaVector2ToBox2d(xPriSave.m_vAnchor1);
                xDef.LocalAnchor2 = HelperFunctions.XnaVector2ToBox2d(xPriSave.m_vAnchor2);
                xDef.LowerTranslation = xPriSave.m_fLowerTranslation;
                xDef.MaxMotorForce = xPriSave.m_fMaxMotorForce;
                xDef.MotorSpeed = xPriSave.m_fMotorSpeed;
                xDef.ReferenceAngle = xPriSave.m_fReferenceAngle;
                xDef.UpperTranslation = xPriSave.m_fUpperTranslation;
                xDef.LocalAxis1 = HelperFunctions.XnaVector2ToBox2d(xPriSave.m_vAxis);
                PrismaticJoint xNewPriJoint = (PrismaticJoint)m_xB2World.CreateJoint(xDef);
                xNewPriJoint.UserData = xDef;
            }
        }
    }
}
