/*
 * Wraps a Box2D body as a game entity whose position, rotation and velocities are read from and
 * written to the body. Setting Body builds a triangle-fan polygon for each polygon or circle
 * shape, merges them into m_xRenderPolygon and uploads them to GPU vertex and index buffers for
 * Render. Texture changes rewrite the per-shape vertices and then repeat that merge and upload.
 * Bounds come from the body's shapes and are cached behind a dirty flag that only static bodies
 * ever clear. Save data and SplitStatic read the body's shapes back out again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2DX.Collision;
using Box2DX.Dynamics;

namespace ObsaRa
{
	public class PhysicalEntity : EntityBase
	{
		//rendering
		private VertexBuffer m_xVertexBuffer;
		private IndexBuffer m_xIndexBuffer;
		/// <summary>
		/// The number of triangles Render draws, set to a third of the merged index count.
		/// </summary>
		public int m_iPrimitiveCount;
		
		//physics
		private AABB m_xAABB = new AABB();//cached boundings
		/// <summary>
		/// The Body setter stores this entity as the body's user data, so code holding only the
		/// Box2D body can find its entity again.
		/// </summary>
		protected Body m_xBox2dBody;
		
		/// <summary>
		/// Holds one polygon per polygon or circle shape, with positions in the body's local space.
		/// CalculateRender rebuilds this list, and texture changes edit it in place.
		/// </summary>
		public List<Polygon> m_axPolygons = new List<Polygon>(5);
		/// <summary>
		/// This class never changes this list; it is only copied into save data.
		/// </summary>
		public List<Vector2> m_avVertices = new List<Vector2>();
		
		public float m_fDensity;
		
		/// <summary>
		/// Builds a snapshot of the entity. Vertices are copied shape by shape, and any shape that
		/// is not a polygon contributes nothing. Friction, filter data and restitution come from
		/// the first shape alone, so the body needs at least one shape.
		/// </summary>
		public PhysicalEntitySaveData GetPhysicalEntitySaveData()
		{
			PhysicalEntitySaveData xPData = new PhysicalEntitySaveData();
			
			xPData.m_aaxVertices = new List<Vector2[]>();
			xPData.m_aiVertexCount = new List<int>();
			
			xPData.m_iID = ID;
			xPData.m_sTexture = m_xGame.m_xTextureManager.GetTexture(TextureID).Name;
			xPData.m_sName = Name;
			xPData.m_uiLayer = Layer;
			xPData.m_bRender = Enable;
			
			// Box2D vectors are copied one component at a time into a new XNA array, so the saved
			// data does not share arrays with the shape.
			for (Shape shape = m_xBox2dBody.GetShapeList(); shape != null; shape = shape.GetNext())
			{
				PolygonShape polyshape = shape as PolygonShape;
				if (polyshape != null)
				{
					Box2DX.Common.Vector2[] boxVerts = polyshape.GetVertices();
					Vector2[] xnaVerts = new Vector2[polyshape.VertexCount];
					for (int j = 0; j < polyshape.VertexCount; j++)
					{
						xnaVerts[j].X = boxVerts[j].X;
						xnaVerts[j].Y = boxVerts[j].Y;
					}
					xPData.m_aaxVertices.Add(xnaVerts);
					xPData.m_aiVertexCount.Add(polyshape.VertexCount);
				}
			}
			
			// BoxAABB always recomputes the bounds, so the saved bounds match the current
			// transform.
			xPData.m_vLowerBound = HelperFunctions.Box2dVector2ToXna(BoxAABB.LowerBound);
			xPData.m_vUpperBound = HelperFunctions.Box2dVector2ToXna(BoxAABB.UpperBound);
			xPData.m_fAngle = Rotation;
			xPData.m_vPosition = Position;
			xPData.m_bSleep = m_xBox2dBody.IsSleeping();
			xPData.m_fDensity = m_fDensity;
			xPData.m_fFriction = m_xBox2dBody.GetShapeList().Friction;
			xPData.m_xFilterData = m_xBox2dBody.GetShapeList().FilterData;
			xPData.m_fRestitution = m_xBox2dBody.GetShapeList().Restitution;
			xPData.m_avVertices = new List<Vector2> ();
			for (int i = 0; i < m_avVertices.Count; i++)
			{
				xPData.m_avVertices.Add(m_avVertices[i]);
			}
			xPData.m_vTextureOffset = TextureOffset;
			xPData.m_vTextureSize = TextureSize;
			
			return xPData;
		}
				
		public PhysicalEntity()
		{
			Enable = true;	
		}
		
		#region General
		
		//linear acceleration doesn't exist in box2d
		public float Mass
		{
			get { return m_xBox2dBody.GetMass(); }
		}
		
		public override Vector2 Velocity
		{
			get { return HelperFunctions.Box2dVector2ToXna(m_xBox2dBody.GetLinearVelocity()); }
			set { m_xBox2dBody.SetLinearVelocity(HelperFunctions.XnaVector2ToBox2d(value)); }
		}
		
		public override Vector2 Acceleration
		{
			// Acceleration always reads as zero, and the setter discards its value.
			get { return new Vector2(0, 0); }
			set { }
		}
		
		public override Vector2 Position
		{
			get { return HelperFunctions.Box2dVector2ToXna(m_xBox2dBody.GetPosition()); }
			// Keeps the current angle. It marks the cached bounds stale, because they are stored
			// in world space.
			set { m_xBox2dBody.SetXForm(HelperFunctions.XnaVector2ToBox2d(value), m_xBox2dBody.GetAngle()); m_bCalculateBoundings = true; }
		}
		
		public override float Rotation
		{
			get { return m_xBox2dBody.GetAngle(); }
			set { m_xBox2dBody.SetXForm(m_xBox2dBody.GetPosition(), value); m_bCalculateBoundings = true; }
		}
		
		public override float RotationVelocity
		{
			get { return m_xBox2dBody.GetAngularVelocity(); }
			set { m_xBox2dBody.SetAngularVelocity(value); }
		}
		
		public Body Body
		{
			get { return m_xBox2dBody; }
			// The body has to be assigned first, because CalculateRender and CalculateBoundings
			// both read m_xBox2dBody.
			set 
			{ 
				m_xBox2dBody = value; 
				CalculateRender();
				CalculateBoundings();
				m_xBox2dBody.SetUserData(this);
			}
		}
		private Vector2 m_vTextureSize = new Vector2(1.0f, 1.0f);
		public Vector2 TextureSize
		{
			get { return m_vTextureSize; }
			set 
			{ 
				m_vTextureSize = value; 
				// Each set recomputes every texture coordinate and rebuilds both GPU buffers.
				CalculateTextureSizeAndOffset();
			}
		}
		
		private Vector2 m_vTextureOffset = new Vector2(0.0f, 0.0f);
		public Vector2 TextureOffset
		{
			get { return m_vTextureOffset; }
			set 
			{ 
				m_vTextureOffset = value; 
				CalculateTextureSizeAndOffset();
			}
		}
		
		public Vector2 Size
		{
			get
			{
				// Both extremes start at the first vertex, so this property needs at least one
				// polygon with at least one vertex. For example, local vertices (-1,-2), (0,0) and
				// (3,1) give a size of (4,3).
				Vector2 xMinimum = new Vector2(m_axPolygons[0].m_axVertices[0].Position.X, m_axPolygons[0].m_axVertices[0].Position.Y);
				Vector2 xMaximum = new Vector2(m_axPolygons[0].m_axVertices[0].Position.X, m_axPolygons[0].m_axVertices[0].Position.Y);
				
				for (int i = 0; i < m_axPolygons.Count; i++)
				{
					Polygon xPolygon = m_axPolygons[i];
					for (int j = 0; j < xPolygon.m_iVerticesCount; j++)//every vertex
					{
						if (xMinimum.X > xPolygon.m_axVertices[j].Position.X)
						{
							xMinimum.X = xPolygon.m_axVertices[j].Position.X;
						}
						if (xMinimum.Y > xPolygon.m_axVertices[j].Position.Y)
						{
							xMinimum.Y = xPolygon.m_axVertices[j].Position.Y;
						}
						if (xMaximum.X < xPolygon.m_axVertices[j].Position.X)
						{
							xMaximum.X = xPolygon.m_axVertices[j].Position.X;
						}
						if (xMaximum.Y < xPolygon.m_axVertices[j].Position.Y)
						{
							xMaximum.Y = xPolygon.m_axVertices[j].Position.Y;
						}
					}
				}
				
				Vector2 xSize = xMaximum - xMinimum;
				xSize.X = Math.Abs(xSize.X);
				xSize.Y = Math.Abs(xSize.Y);
				return xSize;
			}
		}
		
		
		/// <summary>
		/// The centre is the midpoint of the cached AABB, and W holds the full diagonal length. For
		/// example, bounds (0,0) to (6,8) give (3, 4, 0, 10).
		/// </summary>
		public override Vector4 BoundingSphere
		{
			get 
			{
				CalculateBoundings();
				return new Vector4((m_xAABB.LowerBound.X + m_xAABB.UpperBound.X) * 0.5f, //X
				                   (m_xAABB.LowerBound.Y + m_xAABB.UpperBound.Y) * 0.5f, //Y
				                   0,//Z
				                   (m_xAABB.UpperBound - m_xAABB.LowerBound).Length());//Radius
			}
		}
		
		/// <summary>
		/// Runs only for a body with zero mass. It creates a separate entity for each polygon
		/// shape, using that shape's local vertices in reverse order along with the density,
		/// friction, restitution, sleep state and group index from the save data. The whole body
		/// shares one set of those values.
		/// </summary>
		public void SplitStatic()
		{
			if (m_xBox2dBody.GetMass() == 0)
			{
				PhysicalEntitySaveData xData = GetPhysicalEntitySaveData();
				//this physical entity is a static body
				for (Shape shape = m_xBox2dBody.GetShapeList(); shape != null; shape = shape.GetNext())
				{
					if (shape.GetType() == Box2DX.Collision.ShapeType.PolygonShape)
					{
						PolygonShape polyshape = shape as PolygonShape;
						List<Vector2> vertices = new List<Vector2>();
						for (int i = 0; i < polyshape.VertexCount; i++)
						{
							vertices.Add(HelperFunctions.Box2dVector2ToXna(polyshape.GetVertices()[i]));
						}
						vertices.Reverse();
						
						m_xGame.m_xEntityManager.CreateEntity(vertices, xData.m_fDensity, xData.m_fFriction, xData.m_fRestitution, xData.m_bSleep, xData.m_xFilterData.GroupIndex);
					}
				}
			}
			
			// The entity is marked for deletion whether or not anything was split off.
			SafeDelete = true;//destroy the entity
			
		}
		
		public override void Destroy()
		{
			// The body is removed from the Box2D world before the base class does its own cleanup.
			m_xGame.m_xEntityManager.m_xB2World.DestroyBody(m_xBox2dBody);
			base.Destroy();
		}
		
		/// <summary>
		/// Stretches the texture over every vertex of the entity.
		/// </summary>
		public void ResetTextureCoordinates()
		{
			// Scans every polygon for the local bounding box. Each vertex is then mapped to 0..1
			// across it, with V flipped. For example, with x from -2 to 2 and y from 0 to 4, the
			// vertex (0,0) gets (0.5, 1).
			Vector2 xMinimum = new Vector2(m_axPolygons[0].m_axVertices[0].Position.X, m_axPolygons[0].m_axVertices[0].Position.Y);
			Vector2 xMaximum = new Vector2(m_axPolygons[0].m_axVertices[0].Position.X, m_axPolygons[0].m_axVertices[0].Position.Y);
						
			foreach (Polygon xPolygon in m_axPolygons)
			{		
				foreach(var v in xPolygon.m_axVertices)
				{
					var p = v.Position;
					if (xMinimum.X > p.X)
					{
						xMinimum.X = p.X;
					}
					if (xMinimum.Y > p.Y)
					{
						xMinimum.Y = p.Y;
					}
					if (xMaximum.X < p.X)
					{
						xMaximum.X = p.X;
					}
					if (xMaximum.Y < p.Y)
					{
						xMaximum.Y = p.Y;
					}
				}
			}
			
			for (int i = 0; i < m_axPolygons.Count; i++)
			{
				for (int j = 0; j < m_axPolygons[i].m_iVerticesCount; j++)//every vertex
				{
					m_axPolygons[i].m_axVertices[j].TextureCoordinate.X = (m_axPolygons[i].m_axVertices[j].Position.X - xMinimum.X) / (xMaximum.X - xMinimum.X);
					m_axPolygons[i].m_axVertices[j].TextureCoordinate.Y = (m_axPolygons[i].m_axVertices[j].Position.Y - xMinimum.Y) / (xMaximum.Y - xMinimum.Y);
					m_axPolygons[i].m_axVertices[j].TextureCoordinate.Y = 1 - m_axPolygons[i].m_axVertices[j].TextureCoordinate.Y;
				}
			}
			
			// The coordinates were written into the per-shape polygons, so the merged buffers have
			// to be rebuilt before they show.
			PutTogetherPolygons();
		}
		
		#endregion
		#region Boundings
		
		/// <summary>
		/// This dirty flag is set by the Position and Rotation setters and by BoxAABB.
		/// CalculateBoundings clears it only for static bodies.
		/// </summary>
		private bool m_bCalculateBoundings = true;
		/// <summary>
		/// Computes each shape's AABB under the body's world transform and merges them by per-axis
		/// min and max. It also stores the diagonal length in m_fRadius. A body with no shapes
		/// leaves a default AABB.
		/// </summary>
		private void CalculateBoundings()
		{
			if (m_bCalculateBoundings)
			{
				List<AABB> aabbs = new List<AABB>();
				AABB xBoxAABB = new AABB();
				for (Shape shape = m_xBox2dBody.GetShapeList(); shape != null; shape = shape.GetNext())
				{
					shape.ComputeAABB(out xBoxAABB, m_xBox2dBody.GetXForm());
					aabbs.Add(xBoxAABB);
				}
				AABB xFinalAABB = new AABB();
				if (aabbs.Count > 0)
				{
					xFinalAABB = aabbs[0];
				}
				for (int i = 0; i < aabbs.Count; i++)
				{
					if (aabbs[i].LowerBound.X < xFinalAABB.LowerBound.X)
					{
						xFinalAABB.LowerBound.X = aabbs[i].LowerBound.X;
					}
					if (aabbs[i].LowerBound.Y < xFinalAABB.LowerBound.Y)
					{
						xFinalAABB.LowerBound.Y = aabbs[i].LowerBound.Y;
					}
					if (aabbs[i].UpperBound.X > xFinalAABB.UpperBound.X)
					{
						xFinalAABB.UpperBound.X = aabbs[i].UpperBound.X;
					}
					if (aabbs[i].UpperBound.Y > xFinalAABB.UpperBound.Y)
					{
						xFinalAABB.UpperBound.Y = aabbs[i].UpperBound.Y;
					}
				}
				
				m_xAABB = xFinalAABB;
				
				Box2DX.Common.Vector2 vec = m_xAABB.UpperBound - m_xAABB.LowerBound;
				this.m_fRadius = vec.Length();
								
				if (m_xBox2dBody.IsStatic()) //it isn't moving, so we only need to calculate it once.
				{
					m_bCalculateBoundings = false;
				}
				
			}
		}
		
		public override AABB BoxAABB
		{
			get 
			{ 
				// Forcing the flag here makes this getter recompute even for static bodies.
				m_bCalculateBoundings = true;
				CalculateBoundings(); 
				return m_xAABB; 
			}
		}
		#endregion
		public override void Render()
		{
			m_xGraphicsDeviceManager.GraphicsDevice.SetVertexBuffer(m_xVertexBuffer);
            m_xGraphicsDeviceManager.GraphicsDevice.Indices = m_xIndexBuffer;
            // Draws the merged polygon as one indexed triangle list from the buffers that
            // PutTogetherPolygons last uploaded.
            m_xGraphicsDeviceManager.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, m_xRenderPolygon.m_iVerticesCount, 0, m_iPrimitiveCount);
		}
		
		public override void Update(float fDeltaTime)
		{
		}
		
		#region Rendering Init
		
		/// <summary>
		/// Approximates the circle with points every 0.4 radians from 0 up to 2π: 16 vertices,
		/// giving 14 triangles and 42 indices. Only the radius is read, so the points surround the
		/// body origin.
		/// </summary>
		public Polygon CreatePolygon(Box2DX.Collision.CircleShape xCircleShape)
		{
			Polygon polygon = new Polygon();
			List<Vector2> xVertices = new List<Vector2>(32);
			
			for (double dAngle = 0; dAngle < 6.28318; dAngle += 0.4)
			{
				float x = (float)Math.Cos(dAngle) * xCircleShape.GetRadius();
				float y = (float)Math.Sin(dAngle) * xCircleShape.GetRadius();
				xVertices.Add(new Vector2(x, y));
			}
			
			polygon.m_iVerticesCount = xVertices.Count;
			polygon.m_iIndicesCount = (polygon.m_iVerticesCount - 2) * 3;
			polygon.m_axVertices = new VertexPositionNormalTexture[polygon.m_iVerticesCount];
			polygon.m_aiIndices = new short[polygon.m_iIndicesCount];
			
			for (int j = 0; j < xVertices.Count; j++)
			{
				polygon.m_axVertices[j].Normal = new Vector3(0, 0, -(1));
				polygon.m_axVertices[j].Position.X = xVertices[j].X;
				polygon.m_axVertices[j].Position.Y = xVertices[j].Y;
				polygon.m_axVertices[j].Position.Z = 0;
				// Positions are divided by the diameter, then shifted by a half, then negated, so
				// U and V run 0..1 over the circle; the point (r,0) gives a U of -(0.5-0.5)=0.
				polygon.m_axVertices[j].TextureCoordinate = (xVertices[j] / (xCircleShape.GetRadius() * 2));
				polygon.m_axVertices[j].TextureCoordinate.X -= 0.5f;
				polygon.m_axVertices[j].TextureCoordinate.Y -= 0.5f;
				polygon.m_axVertices[j].TextureCoordinate *= -1;
			}
			
			int k = 0;
			// Builds a fan from vertex 0 with indices (0, i+1, i) as i counts down. For 4 vertices
			// this gives (0,3,2) then (0,2,1), so there are always n−2 triangles.
			for (int i = polygon.m_iVerticesCount - 2; i > 0; i--)
			{
				//Beginning of the fan.
				polygon.m_aiIndices[k] = 0;
				polygon.m_aiIndices[k + 1] = (short)(i + 1);
				polygon.m_aiIndices[k + 2] = (short)(i);
				k = k + 3;
			}
			
			return polygon;
		}
		
		/// <summary>
		/// The initial texture coordinate is the negated local position, so the texture repeats
		/// once per unit. TextureSize, TextureOffset or ResetTextureCoordinates overwrite it later.
		/// </summary>
		public Polygon CreatePolygon(Box2DX.Collision.PolygonShape xPolyShape)
		{
			Polygon polygon = new Polygon();
			Box2DX.Common.Vector2[] xVertices = xPolyShape.GetVertices();
			polygon.m_iVerticesCount = xPolyShape.VertexCount;
			polygon.m_axVertices = new VertexPositionNormalTexture[polygon.m_iVerticesCount];
			
			for (int j = 0; j < polygon.m_iVerticesCount; j++)
			{
				polygon.m_axVertices[j].Normal = new Vector3(0, 0, -(1));
				polygon.m_axVertices[j].Position.X = xVertices[j].X;
				polygon.m_axVertices[j].Position.Y = xVertices[j].Y;
				polygon.m_axVertices[j].Position.Z = 0;
				polygon.m_axVertices[j].TextureCoordinate = HelperFunctions.Box2dVector2ToXna(xVertices[j]);
				polygon.m_axVertices[j].TextureCoordinate *= -1;
			}
			
			polygon.m_iIndicesCount = (polygon.m_iVerticesCount - 2) * 3;
			polygon.m_aiIndices = new short[polygon.m_iIndicesCount];
			int k = 0;
			for (int i = polygon.m_iVerticesCount - 2; i > 0; i--)
			{
				//Beginning of the fan.
				polygon.m_aiIndices[k] = 0;
				polygon.m_aiIndices[k + 1] = (short)(i + 1);
				polygon.m_aiIndices[k + 2] = (short)(i);
				k = k + 3;
			}
			
			return polygon;
		}
		
		public void CalculateRender()
		{
			// The list is cleared before it is rebuilt, and shapes that are neither polygons nor
			// circles are left out of rendering.
			m_axPolygons.Clear();
			for (Shape shape = m_xBox2dBody.GetShapeList(); shape != null; shape = shape.GetNext())
			{
				ShapeType type = shape.GetType();
				if (type == ShapeType.PolygonShape)
				{
					Polygon xPolygon = CreatePolygon(shape as PolygonShape);
					m_axPolygons.Add(xPolygon);
				}
				else if (type == ShapeType.CircleShape)
				{
					Polygon xPolygon = CreatePolygon(shape as CircleShape);
					m_axPolygons.Add(xPolygon);
				}
			}
			
			PutTogetherPolygons();
		}
		
		/// <summary>
		/// Concatenates all polygons into m_xRenderPolygon and shifts each polygon's indices by its
		/// first vertex's position in the merged array. For example, after a 4-vertex polygon, the
		/// next polygon's index 0 becomes 4. Indices are 16-bit shorts, so the merged vertex count
		/// has to fit that range.
		/// </summary>
		private void PutTogetherPolygons()
		{
			m_xRenderPolygon.m_iIndicesCount = 0;
			m_xRenderPolygon.m_iVerticesCount = 0;
			for (int j = 0; j < m_axPolygons.Count; j++)
			{
				m_xRenderPolygon.m_iIndicesCount += m_axPolygons[j].m_iIndicesCount;
				m_xRenderPolygon.m_iVerticesCount += m_axPolygons[j].m_iVerticesCount;
			}

			m_xRenderPolygon.m_axVertices = new VertexPositionNormalTexture[m_xRenderPolygon.m_iVerticesCount];
			m_xRenderPolygon.m_aiIndices = new short[m_xRenderPolygon.m_iIndicesCount];
			
			int verticesIndex = 0;
			int indicesIndex = 0;
			for (int p = 0; p < m_axPolygons.Count; p++)
			{
				int start_index = verticesIndex;
				for (int i = 0; i < m_axPolygons[p].m_iVerticesCount; i++)
				{
					m_xRenderPolygon.m_axVertices[verticesIndex] = m_axPolygons[p].m_axVertices[i];
					verticesIndex++;
				}
				
				for (int i = 0; i < m_axPolygons[p].m_iIndicesCount; i++)
				{
					m_xRenderPolygon.m_aiIndices[indicesIndex] = (short)(m_axPolygons[p].m_aiIndices[i] + start_index);
					indicesIndex++;
				}
			}
						
			// New GPU buffers are created on every call, including each texture change; the old
			// ones are released first.
			m_xVertexBuffer?.Dispose();
			m_xIndexBuffer?.Dispose();
			m_xVertexBuffer = new VertexBuffer(m_xGraphicsDeviceManager.GraphicsDevice, typeof(VertexPositionNormalTexture), m_xRenderPolygon.m_axVertices.Length, BufferUsage.WriteOnly);
			m_xVertexBuffer.SetData(m_xRenderPolygon.m_axVertices);
			m_xIndexBuffer = new IndexBuffer(m_xGraphicsDeviceManager.GraphicsDevice, IndexElementSize.SixteenBits, m_xRenderPolygon.m_aiIndices.Length, BufferUsage.WriteOnly);
			m_xIndexBuffer.SetData(m_xRenderPolygon.m_aiIndices);
			// Every polygon contributes whole triangles, so the index count divides by three
			// exactly.
			m_iPrimitiveCount = m_xRenderPolygon.m_iIndicesCount / 3;	
		}
		
		private void CalculateTextureSizeAndOffset()
		{
			foreach (Polygon xPolygon in m_axPolygons)
			{
				for (int i = 0; i < xPolygon.m_iVerticesCount; i++)
				{
					// The coordinate is -(position × size + offset). For example, position (2,1)
					// with size (0.5,0.5) and offset (1,0) gives (-2,-0.5).
					xPolygon.m_axVertices[i].TextureCoordinate = new Vector2(xPolygon.m_axVertices[i].Position.X, xPolygon.m_axVertices[i].Position.Y) * m_vTextureSize + m_vTextureOffset;
					xPolygon.m_axVertices[i].TextureCoordinate *= -1;
				}
			}
			
			// If either size component is zero, the coordinates just written are replaced by the
			// bounding-box stretch, and the buffers are then rebuilt a second time below.
			if ((m_vTextureSize.X == 0) || (m_vTextureSize.Y == 0))
			{
				ResetTextureCoordinates();
			}
			
			PutTogetherPolygons(); 
		}
		#endregion
		/// <summary>
		/// Holds the merged vertices and indices behind the GPU buffers; Render reads its vertex
		/// count.
		/// </summary>
		public Polygon m_xRenderPolygon = new Polygon();
	}
}
