using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;

namespace ObsaRa
{
    /// <summary>
    /// Owns the per-player camera state, the layer lists and the shared unit quad used for every
    /// non-physical entity. Init must run before any Draw or Render call, because the lists,
    /// buffers and effect are created there.
    /// </summary>
    public class RenderManager
    {
        private LineDrawer m_xLineDrawer = new LineDrawer();

        private Frustum m_xFrustum = new Frustum();

        public Game1 m_xGame;
        public GraphicsDeviceManager m_xGraphicsDeviceManager;

        public EntityManager m_xEntityManager;
        public TextureManager m_xTextureManager;
        
        private Box2DX.Collision.AABB m_xCullingAABB;  //The camera culling box.  Need a better way of doing this, might have to change how it is done.
        public Box2DX.Collision.AABB CullingBox { set { m_xCullingAABB = value; } }
        
        // We need to loop through the layers and render th
        private List<EntityBase>[] m_aaxRenderLayerLists = new List<EntityBase>[Defines.NUMBER_OF_LAYERS];  // We statically need a list per layer up to the maximum number of layers
        private bool[] m_abRenderLayer = new bool[Defines.NUMBER_OF_LAYERS];
        /// <summary>
        /// Z translation per layer, filled by InitLayerOffsetArray: layer 0 sits at -25 and layer
        /// 10 at +25, in steps of 5.
        /// </summary>
        private float[] m_afLayerOffsets = new float[Defines.NUMBER_OF_LAYERS];

        //The basic effect that is used for rendering
        public ElviliaEffect m_xBasicEffect;
        public Camera m_xCamera;
        private Camera[] m_axCameras = new Camera[Defines.MAX_NUMBER_OF_PLAYERS];
    
        /*Basic data we use in our rendering
        * Matrix is used to tell the GrobalFX shader how to "move" the object from its position
        * VertexDeclaration is used to give the shader info about how to map the data in the vertex buffer to the GlobalVF shader format which has out World, View and Projection matrixs and a texture.
        * Verticies is self explanitory.
        * Faces is self explanitori.
        */
        private Matrix m_mWorldMatrix;
        private Matrix m_mProjection = Matrix.Identity;
        /// <summary>
        /// The split projection uses half the screen height for its aspect. For example, 1280x720
        /// gives 1280/360 = 3.56 instead of 1.78.
        /// </summary>
        private Matrix m_mHalfProjection = Matrix.Identity;
       
        private VertexDeclaration m_xVertexDeclaration;

        /// <summary>
        /// 0 means the single default camera. 1 to 4 means the first that many entries of
        /// m_axCameras are used, and those entries must be set.
        /// </summary>
        private int m_iActivePlayerCameras = 0;
 
        private Viewport m_xDefaultViewport;
        private Viewport[] m_axQuadViewports = new Viewport[Defines.MAX_NUMBER_OF_VIEWPORTS];
        private Viewport[] m_axSplitViewports = new Viewport[2];

        private VertexData m_xVertexData;

        public Frustum RenderFrustum { get { return m_xFrustum; } }

        public void Init(Game1 xGame)
        {
            m_xGame = xGame;
            m_xGraphicsDeviceManager = m_xGame.m_xGraphicsDeviceManager;

            m_xDefaultViewport = m_xGraphicsDeviceManager.GraphicsDevice.Viewport;

            // Each quad viewport starts as a copy of the full viewport, then its width and height
            // are halved with integer division.
            for(int i = 0; i < Defines.MAX_NUMBER_OF_VIEWPORTS; i++)
            {
                m_axQuadViewports[i] = m_xDefaultViewport;

                m_axQuadViewports[i].Height = m_axQuadViewports[i].Height / 2;
                m_axQuadViewports[i].Width = m_axQuadViewports[i].Width / 2;
            }

            // The offset is the half size plus one, so a one-pixel gap separates the panes. The
            // right and bottom panes then take what is left, up to the back buffer's edge.
            m_axQuadViewports[1].X = m_axQuadViewports[1].Width + 1;
            m_axQuadViewports[2].Y = m_axQuadViewports[2].Height + 1;
            m_axQuadViewports[3].X = m_axQuadViewports[3].Width + 1;
            m_axQuadViewports[3].Y = m_axQuadViewports[3].Height + 1;
            m_axQuadViewports[1].Width = m_xDefaultViewport.Width - m_axQuadViewports[1].X;
            m_axQuadViewports[2].Height = m_xDefaultViewport.Height - m_axQuadViewports[2].Y;
            m_axQuadViewports[3].Width = m_xDefaultViewport.Width - m_axQuadViewports[3].X;
            m_axQuadViewports[3].Height = m_xDefaultViewport.Height - m_axQuadViewports[3].Y;

            for(int i = 0; i < 2; i++)
            {
                m_axSplitViewports[i] = m_xDefaultViewport;

                m_axSplitViewports[i].Height = m_axSplitViewports[i].Height / 2;
            }

            m_axSplitViewports[1].Y = m_axSplitViewports[1].Height + 1;
            m_axSplitViewports[1].Height = m_xDefaultViewport.Height - m_axSplitViewports[1].Y;

            //Half screen projection for splitscreen.
            m_mHalfProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), m_xDefaultViewport.Width / (m_xDefaultViewport.Height / 2.0f), 1f, 100000f);
            m_mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), (float)m_xDefaultViewport.Width / (float)m_xDefaultViewport.Height, 1f, 1000000f);
      
            m_xLineDrawer.Init(this);

            // Standard alpha blending, src*a + dst*(1-a). Render relies on this state being set
            // once here.
            m_xGraphicsDeviceManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;


            
            // This declaration must match the quad buffer and the line and point vertices, which
            // are all VertexPositionNormalTexture.
            m_xVertexDeclaration = VertexPositionNormalTexture.VertexDeclaration;

            m_xBasicEffect = new ElviliaEffect();
            m_xBasicEffect.Init(m_xGame);

            // An identity world matrix, restored after each frame's entities so that debug lines
            // are drawn in world space.
            m_mWorldMatrix = Matrix.CreateTranslation(0.0f, 0.0f, 0.0f);

            m_xBasicEffect.World = m_mWorldMatrix;

            m_xEntityManager = m_xGame.m_xEntityManager;
            m_xTextureManager = m_xGame.m_xTextureManager;

            m_xCamera = new Camera();
            m_xCamera.Init(m_xGame);

            // The layer lists must exist before Render, because ClearRenderLists calls Clear on
            // every slot.
            CreateRenderLists();
            InitLayerShowArray();
            InitLayerOffsetArray();

            SetUpNonPhysicalRender();
        }
        
       
        /// <summary>
        /// Builds a unit quad centred on the origin. Non-physical entities size and place it
        /// through their World matrix.
        /// </summary>
        private void SetUpNonPhysicalRender()
        {
            //Create the shape
            //create data.
            m_xVertexData.m_axVertices = new VertexPositionNormalTexture[4];
            m_xVertexData.m_aiIndices = new short[6];
            //Create V1
            m_xVertexData.m_axVertices[0].Position = new Vector3(-0.5f, 0.5f, 0.0f);
            //V2
            m_xVertexData.m_axVertices[1].Position = new Vector3(0.5f, 0.5f, 0.0f);
            //V3
            
            m_xVertexData.m_axVertices[2].Position = new Vector3(0.5f, -0.5f, 0.0f);
            //V4
            m_xVertexData.m_axVertices[3].Position = new Vector3(-0.5f, -0.5f, 0.0f);
            //UV's
            m_xVertexData.m_axVertices[0].TextureCoordinate = new Vector2(0.0f, 0.0f);
            // V is flipped relative to Y, so the top vertices (y=+0.5) sample texture row 0.
            m_xVertexData.m_axVertices[1].TextureCoordinate = new Vector2(1.0f, 0.0f);
            m_xVertexData.m_axVertices[2].TextureCoordinate = new Vector2(1.0f, 1.0f);
            m_xVertexData.m_axVertices[3].TextureCoordinate = new Vector2(0.0f, 1.0f);
            //Normal
            for (int i = 0; i < 4; i++)
            {
                m_xVertexData.m_axVertices[i].Normal = new Vector3(0.0f, 0.0f, -1.0f);
            }
            //Indicies
            m_xVertexData.m_aiIndices[0] = 0;
            m_xVertexData.m_aiIndices[1] = 1;
            m_xVertexData.m_aiIndices[2] = 2;

            m_xVertexData.m_aiIndices[3] = 0;
            m_xVertexData.m_aiIndices[4] = 2;
            m_xVertexData.m_aiIndices[5] = 3;
            //create a vertex buffer and insert the vertex data
            m_xVertexData.m_xVertexBuffer = new VertexBuffer(m_xGraphicsDeviceManager.GraphicsDevice, typeof(VertexPositionNormalTexture), m_xVertexData.m_axVertices.Length, BufferUsage.WriteOnly); //last thing is for XNA only.
            m_xVertexData.m_xVertexBuffer.SetData<VertexPositionNormalTexture>(m_xVertexData.m_axVertices);
            //Create a index buffer
            m_xVertexData.m_xIndexBuffer = new IndexBuffer(m_xGraphicsDeviceManager.GraphicsDevice, IndexElementSize.SixteenBits, m_xVertexData.m_aiIndices.Length, BufferUsage.WriteOnly);
            m_xVertexData.m_xIndexBuffer.SetData<short>(m_xVertexData.m_aiIndices);
        }

        #region LineDrawing

        /// <summary>
        /// Draws a line
        /// </summary>
        /// <param name="vStart">The start of the line segment.</param>
        /// <param name="vEnd">The end of the line segment.</param>
        public void DrawLine(Vector3 vStart, Vector3 vEnd)
        {
             m_xLineDrawer.AddLine(vStart, vEnd);
        }

        /// <summary>
        /// Draws a line
        /// </summary>
        /// <param name="vStart">The start of the line segment.</param>
        /// <param name="vEnd">The end of the line segment.</param>
        public void DrawLine(Vector2 vStart, Vector2 vEnd)
        {
            m_xLineDrawer.AddLine(new Vector3(vStart, 0.0f), new Vector3(vEnd, 0.0f));
        }

        /// <summary>
        /// Draws a line
        /// </summary>
        /// <param name="vStart">The start of the line segment.</param>
        /// <param name="vEnd">The end of the line segment.</param>
        /// <param name="vColor">The color of the line segment.</param>
        public void DrawLine(Vector3 vStart, Vector3 vEnd, Vector3 vColor)
        {
            m_xLineDrawer.AddLine(vStart, vEnd, vColor);
        }

        /// <summary>
        /// Draws a circle
        /// </summary>
        /// <param name="vPoint">A vector4 where x,y is the center and z is the Z value of the circle and w is the radius.</param>
        public void DrawCircle(Vector4 vPoint)
        {
            float fZValue = vPoint.Z;
            Vector2 vCenter = new Vector2(vPoint.X, vPoint.Y);
            float fRadius = vPoint.W;
            List<Vector3> axVertexPositions = new List<Vector3>();

            // The loop steps by 0.2 radians up to just under 2π, which gives 32 samples (0.0
            // through 6.2). The closing segment is added after the loop.
            for(double i = 0; i < 6.28318; i+= 0.2)
            {
                float tempX = (float) Math.Cos(i)*fRadius + vCenter.X;
                float tempY = (float) Math.Sin(i)*fRadius + vCenter.Y;

                axVertexPositions.Add(new Vector3(tempX, tempY, fZValue));
            }

            for(int i = 0; i < axVertexPositions.Count - 1; i++)
            {
                DrawLine(axVertexPositions[i], axVertexPositions[i + 1]);
            }

            // Joins the last sample back to the first to close the ring. axVertexPositions always
            // holds at least one point, so the index is valid.
            DrawLine(axVertexPositions[axVertexPositions.Count - 1], axVertexPositions[0]);
        }
        
         /// <summary>
        /// Draws a point.
        /// </summary>
        /// <param name="vPoint"></param>
        public void DrawPoint(Vector3 vPoint)
        {
            m_xLineDrawer.AddPoint(vPoint);
        }
        #endregion

        #region RenderMethods

        public void Render()
        {
            // Reset to the full viewport so that Clear wipes every pane, not just the last
            // player's pane from the previous frame.
            m_xGraphicsDeviceManager.GraphicsDevice.Viewport = m_xDefaultViewport;
            
            m_xGraphicsDeviceManager.GraphicsDevice.Clear(Color.Black);
            
             
            // x4 players to support split screen.
                       
              m_xBasicEffect.Time += (int)m_xGame.GameTimer.ElapsedGameTime.TotalMilliseconds;

            // With no player cameras, one pass is still made using the default camera.
            int iTotNumPlayers = m_iActivePlayerCameras;

            if (m_iActivePlayerCameras == 0)
                iTotNumPlayers = 1;
            
            for (int a = 0; a < iTotNumPlayers; a++)
            {

                if (m_iActivePlayerCameras == 0)
                {
                    m_xCamera.Update((int)m_xGame.GameTimer.ElapsedGameTime.TotalMilliseconds);

                    m_xBasicEffect.View = m_xCamera.View;
                    m_xBasicEffect.Projection = m_mProjection;

                }
                else if (m_iActivePlayerCameras == 1)
                {
                    m_axCameras[0].Update((int)m_xGame.GameTimer.ElapsedGameTime.TotalMilliseconds);

                    m_xBasicEffect.View = m_axCameras[0].View;
                    m_xBasicEffect.Projection = m_mProjection;
                }
                else if (m_iActivePlayerCameras == 2)
                {
                    m_axCameras[a].Update((int)m_xGame.GameTimer.ElapsedGameTime.TotalMilliseconds);

                    m_xBasicEffect.View = m_axCameras[a].View;
                    m_xBasicEffect.Projection = m_mHalfProjection;

                    m_xGraphicsDeviceManager.GraphicsDevice.Viewport = m_axSplitViewports[a];
                }
                else if (m_iActivePlayerCameras == 3 || m_iActivePlayerCameras == 4)
                {
                    m_axCameras[a].Update((int)m_xGame.GameTimer.ElapsedGameTime.TotalMilliseconds);

                    m_xBasicEffect.View = m_axCameras[a].View;
                    m_xBasicEffect.Projection = m_mProjection;

                    m_xGraphicsDeviceManager.GraphicsDevice.Viewport = m_axQuadViewports[a];
                }
                else
                {
                    // A count above 4 is the only value that reaches this branch. The UseCameras
                    // overloads only ever set 0 to 4.
                    Exception xException = new Exception("Error! To many viewports.\n");

                    throw xException;
                }

                // The frustum has to be rebuilt per player after View and Projection change,
                // because culling below uses it.
                m_xFrustum.CalculateFrustum(m_xBasicEffect.Projection, m_xBasicEffect.View);
                
                if(m_iActivePlayerCameras > 0)
                    m_xBasicEffect.CameraPosition = m_axCameras[a].Position;
                else
                    m_xBasicEffect.CameraPosition = m_xCamera.Position;

                // Lists are rebuilt for every player, so an entity appears only in panes whose
                // frustum contains it.
                ClearRenderLists();

                //Asign each entity to the desired render layer.
                List<EntityBase> axEntitiesToRender = m_xEntityManager.GetEntitiesToRender();

                // Non-physical entities are added before physical ones, so within a layer they
                // draw first.
                for (int i = 0; i < axEntitiesToRender.Count; i++)
                {
                    NonPhysicalEntity npEntity = axEntitiesToRender[i] as NonPhysicalEntity;

                    if (npEntity != null && m_xFrustum.SphereInFrustum(npEntity.BoundingSphere) && npEntity.Enable)
                    {
                        m_aaxRenderLayerLists[npEntity.Layer].Add(npEntity);
                    }
                }

                for (int i = 0; i < axEntitiesToRender.Count; i++)
                {
                    PhysicalEntity pEntity = axEntitiesToRender[i] as PhysicalEntity;
                    
                    if (pEntity != null && m_xFrustum.SphereInFrustum(pEntity.BoundingSphere) && pEntity.Enable)
                    {
                        m_aaxRenderLayerLists[pEntity.Layer].Add(pEntity);
                    }
                }

                m_xBasicEffect.CommitPointLights();

                m_xBasicEffect.Begin();

                //Render all visible objects.  We should of sorted at this time.  Had better off using a vector so we can priority sort.
                     //For instance, we can sort by layer as we add them into the vector.
                foreach (EffectPass pass in m_xBasicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // The sprite batch of the pane before leaves clamped sampling behind.
                    m_xGraphicsDeviceManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                    // Tracks whether the quad buffers are bound. Physical entities bind their own
                    // geometry, so the flag is reset to true after each one to force a rebind.
                    bool bFirstObject = true;
                    
                    //Loop through each layer
                    for (int i = 0; i < Defines.NUMBER_OF_LAYERS; i++)
                    {
                        //Loop through each layer and for each layer check if it can be rendered.
                        if (m_abRenderLayer[i])
                        {
                            for (int j = 0; j < m_aaxRenderLayerLists[i].Count; j++)
                            {
                                //This is basically a checking. we should store both types some how and render based on type for efficency.
                                EntityBase entity = m_aaxRenderLayerLists[i][j];
                                
                                NonPhysicalEntity npEntity = entity as NonPhysicalEntity;

                                if (npEntity == null)
                                {
                                    Vector2 vPosition = entity.Position;

                                    // Physical entities get their Z from the layer offset, while
                                    // non-physical entities take theirs from their own World
                                    // matrix.
                                    Matrix mWorldMatrix = Matrix.CreateRotationZ(entity.Rotation) * Matrix.CreateTranslation(vPosition.X, vPosition.Y, m_afLayerOffsets[i]);
                                    
                                    m_xBasicEffect.World = mWorldMatrix;
                                    m_xBasicEffect.Flags = entity.m_eShaderFlag;
                                    m_xBasicEffect.Modifier0 = entity.m_fModifier0;
                                    m_xBasicEffect.Modifier1 = entity.m_fModifier1;
                                    m_xBasicEffect.Modifier2 = entity.m_fModifier2;
                                    m_xBasicEffect.Modifier3 = entity.m_fModifier3;
                                    m_xBasicEffect.Texture = entity.m_xTexture;
                                    
                                    // Effect parameters changed inside an active pass only reach
                                    // the device after CommitChanges.
                                    m_xBasicEffect.CommitChanges();
                                    
                                    entity.Render();
                                    
                                    bFirstObject = true;
                                }
                                else
                                {
                                    Vector2 vPosition = npEntity.Position;

                                    Matrix mWorldMatrix = npEntity.World;

                                    m_xBasicEffect.World = mWorldMatrix;
                                    m_xBasicEffect.Flags = entity.m_eShaderFlag;
                                    m_xBasicEffect.Modifier0 = entity.m_fModifier0;
                                    m_xBasicEffect.Modifier1 = entity.m_fModifier1;
                                    m_xBasicEffect.Modifier2 = entity.m_fModifier2;
                                    m_xBasicEffect.Modifier3 = entity.m_fModifier3;
                                    m_xBasicEffect.Texture = entity.m_xTexture;

                                    m_xBasicEffect.CommitChanges();

                                    if (bFirstObject)
                                    {
                                        m_xGraphicsDeviceManager.GraphicsDevice.SetVertexBuffer(m_xVertexData.m_xVertexBuffer);
                                        m_xGraphicsDeviceManager.GraphicsDevice.Indices = m_xVertexData.m_xIndexBuffer;

                                        bFirstObject = false;
                                    }
                                    
                                    // Draws 4 vertices as 2 triangles from the shared quad buffers
                                    // bound above.
                                    m_xGraphicsDeviceManager.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                                }

                            }
                        }
                    }

                    // Restores the identity world and a texture from TextureManager slot 0 before
                    // the debug geometry is drawn.
                    m_xBasicEffect.World = m_mWorldMatrix;
                    m_xBasicEffect.Texture = m_xTextureManager.GetTexture(0).m_xTexture;

                    m_xBasicEffect.CommitChanges();

                    // Both DrawLines and DrawPoints clear their lists. With several passes or
                    // players, only the first pass and pane show the debug shapes.
                    m_xLineDrawer.DrawLines();
                    
                    m_xBasicEffect.CommitChanges();

                    m_xLineDrawer.DrawPoints();
                    
                    m_xBasicEffect.CommitChanges();


                }

                m_xBasicEffect.End();

                //We need to draw it all.
                m_xGame.m_xSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                m_xGame.m_xGUIManager.Render();
                
                m_xGame.m_xSpriteBatch.End();
            }
        }

        #endregion

        #region ManagmentMethods

        private void ClearRenderLists()
        {
            for (int i = 0; i < Defines.NUMBER_OF_LAYERS; i++)
            {
                m_aaxRenderLayerLists[i].Clear();
            }
        }
        private void CreateRenderLists()
        {
            for (int i = 0; i < Defines.NUMBER_OF_LAYERS; i++)
            {
                m_aaxRenderLayerLists[i] = new List<EntityBase>(1000);
            }
        }

        //Inits the array containing the show flag for each layer.
        public void InitLayerShowArray()
        {
            for (int i = 0; i < Defines.NUMBER_OF_LAYERS; i++)
            {
                m_abRenderLayer[i] = true;
            }
        }

        /// <summary>
        /// Layer i gets a Z offset of -25 + 5*i, so layer 10 is at +25.
        /// </summary>
        public void InitLayerOffsetArray()
        {
            float fStartingOffset = -25.0f;

            for (int i = 0; i < Defines.NUMBER_OF_LAYERS; i++)
            {
                m_afLayerOffsets[i] = fStartingOffset;
                fStartingOffset += 5.0f;
            }
        }
        
        //Accessors for the layers.
        public bool[] LayersShow
        {
            get { return m_abRenderLayer; }
            set { m_abRenderLayer = value; }
        }

        public float[] LayersOffset
        {
            get { return m_afLayerOffsets; }
            set { m_afLayerOffsets = value; }
        }

        /// <summary>
        /// Toggles visibility. iLayer must be 0..10.
        /// </summary>
        public void ChangeLayerRender(int iLayer)
        {
            m_abRenderLayer[iLayer] = !m_abRenderLayer[iLayer];
        }
        #endregion

        public void UseDefaultCamera()
        {
            m_iActivePlayerCameras = 0;
        }

        public void UseCameras(Camera xCamera1)
        {
            m_iActivePlayerCameras = 1;

            m_axCameras[0] = xCamera1;
        }

        public void UseCameras(Camera xCamera1, Camera xCamera2)
        {
            m_iActivePlayerCameras = 2;

            m_axCameras[0] = xCamera1;
            m_axCameras[1] = xCamera2;
        }

        public void UseCameras(Camera xCamera1, Camera xCamera2, Camera xCamera3)
        {
            m_iActivePlayerCameras = 3;

            m_axCameras[0] = xCamera1;
            m_axCameras[1] = xCamera2;
            m_axCameras[2] = xCamera3;
        }

        public void UseCameras(Camera xCamera1, Camera xCamera2, Camera xCamera3, Camera xCamera4)
        {
            m_iActivePlayerCameras = 4;

            m_axCameras[0] = xCamera1;
            m_axCameras[1] = xCamera2;
            m_axCameras[2] = xCamera3;
            m_axCameras[3] = xCamera4;
        }

        /// <summary>
        /// Collects debug lines and points during a frame and draws them within the effect pass
        /// currently running.
        /// </summary>
        private class LineDrawer
        {
            //Struct used to represent a line.
            private struct Line
            {
                public Vector3 m_vStart;
                public Vector3 m_vEnd;
                public Vector3 m_vColor;

                public Line(Vector3 vStart, Vector3 vEnd)
                {
                    m_vStart = vStart;
                    m_vEnd = vEnd;
                    // Red is the default line colour. The colour is stored but not written into
                    // the vertices when drawn.
                    m_vColor = new Vector3(1.0f, 0.0f, 0.0f);
                }

                public Line(Vector3 vStart, Vector3 vEnd, Vector3 vColor)
                {
                    m_vStart = vStart;
                    m_vEnd = vEnd;
                    m_vColor = vColor;
                }
            }

            //Lines.
            private List<Line> m_axLines = new List<Line>(4);
            private List<Vector3> m_avPoints = new List<Vector3>(4);

            //Member variables.
            private RenderManager m_xRenderManager;

            public void Init(RenderManager xRenderManager)
            {
                m_xRenderManager = xRenderManager;
            }

            /// <summary>
            /// Points carry only a position. Normal and UV stay at their zero defaults.
            /// </summary>
            public void DrawPoints()
            {
                //Convert a list of point to an array of vertex data.
                VertexPositionNormalTexture[] tempPoints = new VertexPositionNormalTexture[m_avPoints.Count];
                for (int i = 0; i < m_avPoints.Count; i++)
                {
                    tempPoints[i].Position = m_avPoints[i];
                }

                //If there are points to draw.
                if(m_avPoints.Count > 0)
                    m_xRenderManager.m_xGraphicsDeviceManager.GraphicsDevice.DrawUserPrimitives<VertexPositionNormalTexture>(PrimitiveType.PointList, tempPoints, 0, m_avPoints.Count);

                //Clear the list
                m_avPoints.Clear();
            }

            public void DrawLines()
            {
                //Go thorugh and each line.
                for(int i = 0; i < m_axLines.Count; i++)
                {
                    VertexPositionNormalTexture[] axLineVertices = new VertexPositionNormalTexture[2];

                    axLineVertices[0] = new VertexPositionNormalTexture(m_axLines[i].m_vStart, Vector3.Forward, Vector2.One);
                    axLineVertices[1] = new VertexPositionNormalTexture(m_axLines[i].m_vEnd, Vector3.Forward, Vector2.One);
                    
                    short[] aiIndices = new short[2];

                    aiIndices[0] = 0;
                    aiIndices[1] = 1;

                    // Commits before each segment so the line uses the effect state that is
                    // current.
                    m_xRenderManager.m_xBasicEffect.CommitChanges();

                    // Each segment is a separate draw call with one primitive.
                    m_xRenderManager.m_xGraphicsDeviceManager.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.LineList, axLineVertices, 0, 2, aiIndices, 0, 1);
                }

                //Clear lines after each draw.
                m_axLines.Clear();
            }

            public void AddPoint(Vector3 vPoint)
            {
                //Add the point into the point list.
                m_avPoints.Add(vPoint);
            }

            //Add a line to the list.  Should really only render on demand and each frame.  Eg call it before each render.
            public void AddLine(Vector3 vStart, Vector3 vEnd)
            {
                m_axLines.Add(new Line(vStart, vEnd));
            }

            //Add a line with a custom color
            public void AddLine(Vector3 vStart, Vector3 vEnd, Vector3 vColor)
            {
                m_axLines.Add(new Line(vStart, vEnd, vColor));
            }

        }

        private struct VertexData
        {
            public VertexPositionNormalTexture[] m_axVertices;
            public short[] m_aiIndices;

            public VertexBuffer m_xVertexBuffer;
            public IndexBuffer m_xIndexBuffer;
                        
        }
    }
}
