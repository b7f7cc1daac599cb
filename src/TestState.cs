/*
 * Runs a test state. Begin loads a fixed level file, installs a contact listener on the physics
 * world, and creates one car and one camera per configured player. StateSpecific keeps each camera
 * above its car. Input passes every controller event to the player manager, then uses Y for pad
 * vibration and Back to restart through End, a cleared entity manager and Begin. The contact
 * listener shakes the main render camera when a car body starts touching something, scaled by
 * contact speed.
 */
namespace ObsaRa
{
    using System.Collections.Generic;
    using System.IO;
    
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;
    
    using Box2DX.Dynamics;
    using Box2DX.Collision;

    class TestState : State
    {
        private EntityManager m_xEntityManager;
        /// <summary>
        /// One car per player, at the same index as that player's camera in m_axCameras.
        /// </summary>
        public Car[] m_axCars;
        private Camera[] m_axCameras;
        
        /// <summary>
        /// Created once with the state and reused across restarts; Begin runs its Init again each
        /// time.
        /// </summary>
        private MyContactListener m_xContactListener = new MyContactListener();

		/// <summary>
		/// Also runs again on Back, after End and a cleared entity manager have freed the previous
		/// level, cars and cameras.
		/// </summary>
		public override bool Begin()
		{
            Level xLevel = new Level();
			xLevel.Init(m_xGame);
            string sFileName = Path.Combine(Path.Combine(StorageContainer.TitleLocation, "Levels"), "Leka.LVL");
            xLevel.LoadLevel(sFileName);
			
            m_xContactListener.Init(m_xGame);

            m_xEntityManager = m_xGame.m_xEntityManager;
            m_xEntityManager.m_xB2World.SetContactListener(m_xContactListener);
            // Array sizes follow NumberOfPlayers at the moment Begin runs. End and StateSpecific
            // loop on the same option, so it has to stay unchanged while the state runs.
            m_axCars = new Car[m_xGame.m_xOptions.NumberOfPlayers];
            m_axCameras = new Camera[m_xGame.m_xOptions.NumberOfPlayers];
            for(int a = 0; a < m_xGame.m_xOptions.NumberOfPlayers; ++a)
            {
                m_axCars[a] = m_xEntityManager.CreateEntity<Car>();
                // Every car starts at the same point, (-10, 10).
                m_axCars[a].Position = new Vector2(-10, 10);
                m_axCameras[a] = m_xGame.m_xCameraManager.CreateCamera();
            }
            // Only counts from 1 to 4 select split-screen cameras. Any other count leaves the
            // render manager on whatever camera it had.
            if(m_xGame.m_xOptions.NumberOfPlayers == 1)
            {
                m_xGame.m_xRenderManager.UseCameras(m_axCameras[0]);
            }
            else if(m_xGame.m_xOptions.NumberOfPlayers == 2)
            {
                m_xGame.m_xRenderManager.UseCameras(m_axCameras[0], m_axCameras[1]);
            }
            else if(m_xGame.m_xOptions.NumberOfPlayers == 3)
            {
                m_xGame.m_xRenderManager.UseCameras(m_axCameras[0], m_axCameras[1], m_axCameras[2]);
            }
            else if(m_xGame.m_xOptions.NumberOfPlayers == 4)
            {
                m_xGame.m_xRenderManager.UseCameras(m_axCameras[0], m_axCameras[1], m_axCameras[2], m_axCameras[3]);
            }

            return true;
        }

		public override bool Input(int iControllerID, InputEvents eInputEvent)
		{
            
            // Forwarded before the state's own handling, so Start and the D-pad still change
            // seating, and Y and Back also reach the avatar.
            m_xGame.m_xPlayerManager.Input(iControllerID, eInputEvent);
            switch(eInputEvent)
            {
                // Both rumble motors run at full strength while Y is held, and the release case
                // sets them back to zero. Controller IDs outside 0 to 3 are ignored.
                case(InputEvents.ON_BUTTON_Y_DOWN):
                {
                    switch(iControllerID)
                    {
                        case((int)PlayerIndex.One):
                        {
                            GamePad.SetVibration(PlayerIndex.One, 1.0f, 1.0f);
                            break;
                        }
                        case((int)PlayerIndex.Two):
                        {
                            GamePad.SetVibration(PlayerIndex.Two, 1.0f, 1.0f);
                            break;
                        }
                        case((int)PlayerIndex.Three):
                        {
                            GamePad.SetVibration(PlayerIndex.Three, 1.0f, 1.0f);
                            break;
                        }
                        case((int)PlayerIndex.Four):
                        {
                            GamePad.SetVibration(PlayerIndex.Four, 1.0f, 1.0f);
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                    

                    break;
                }
                case(InputEvents.ON_BUTTON_Y_UP):
                {
                    switch(iControllerID)
                    {
                        case((int)PlayerIndex.One):
                        {
                            GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
                            break;
                        }
                        case((int)PlayerIndex.Two):
                        {
                            GamePad.SetVibration(PlayerIndex.Two, 0.0f, 0.0f);
                            break;
                        }
                        case((int)PlayerIndex.Three):
                        {
                            GamePad.SetVibration(PlayerIndex.Three, 0.0f, 0.0f);
                            break;
                        }
                        case((int)PlayerIndex.Four):
                        {
                            GamePad.SetVibration(PlayerIndex.Four, 0.0f, 0.0f);
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }

                    break;
                }
                case(InputEvents.ON_BUTTON_BACK_DOWN):
                {
                    End();
                    m_xEntityManager.Clear();
                    Begin();
                    break;
                }
                // These events cause no action here and are listed only so they return true. Any
                // unlisted event returns false and skips the listener line below.
                case(InputEvents.ON_BUTTON_A_DOWN):
                case(InputEvents.ON_BUTTON_A_UP):
                case(InputEvents.ON_BUTTON_B_DOWN):
                case(InputEvents.ON_BUTTON_B_UP):
                case(InputEvents.ON_BUTTON_START_DOWN):
                case(InputEvents.ON_CONTROLLER_CONNECTED):
                case(InputEvents.ON_CONTROLLER_DISCONNECTED):
                case(InputEvents.ON_DPAD_LEFT_DOWN):
                case(InputEvents.ON_DPAD_RIGHT_DOWN):
                {
                    break;
                }
                default:
                {
                    return false;
                }
            }

            // The contact listener is installed in Begin, and again on each handled button event.
            m_xEntityManager.m_xB2World.SetContactListener(m_xContactListener);

            return true;
		}

        public override bool Input(int iControllerID, InputEvents eInputEvent, float fValue)
		{
            m_xGame.m_xPlayerManager.Input(iControllerID, eInputEvent, fValue);

            return false;
		}
        
        public override bool Input(int iControllerID, InputEvents eInputEvent, Vector2 vValue)
        {
            m_xGame.m_xPlayerManager.Input(iControllerID, eInputEvent, vValue);
            
            return false;
        }

        /// <summary>
        /// Resets the shared render camera to (0, 0, 30), looking at the origin, before switching
        /// to it. Camera deletion loops on NumberOfPlayers, so it matches Begin's arrays only if
        /// that option is unchanged.
        /// </summary>
        public override bool End()
        {
            // Detached so the listener stops getting contacts once the state ends.
            m_xEntityManager.m_xB2World.SetContactListener(null);

            m_xGame.m_xRenderManager.m_xCamera.Position = new Vector3(0, 0, 30);
            m_xGame.m_xRenderManager.m_xCamera.LookAt = new Vector3(0, 0, 0);
            m_xGame.m_xRenderManager.UseDefaultCamera();
            for(int a = 0; a < m_xGame.m_xOptions.NumberOfPlayers; ++a)
            {
                m_xGame.m_xCameraManager.DeleteCamera(m_axCameras[a]);
            }
            return true;
        }

        /// <summary>
        /// Each camera looks at its car's position from 40 units up on Z. The cameras therefore
        /// follow the cars every frame with no smoothing.
        /// </summary>
        public override bool StateSpecific()
        {
            for(int a = 0; a < m_xGame.m_xOptions.NumberOfPlayers; ++a)
            {

                Vector2 vPos = m_axCars[a].Position;
                m_axCameras[a].LookAt = new Vector3(vPos, 0);
                m_axCameras[a].Position = new Vector3(vPos, 40);

            }

            return true;
        }

        /// <summary>
        /// Only Add reacts; Persist, Remove and Result pass straight to the base listener.
        /// </summary>
        private class MyContactListener : ContactListener
		{
            private Game1 m_xGame;
			public void Init(Game1 xGame)
			{
                m_xGame = xGame;
			}
			public override void Add(ContactPoint xPoint)
			{
                // The tag is read from the first shape's body only, so a car that is the second
                // shape does not shake the camera.
                string s1 = xPoint.Shape1.GetBody().GetUserData() as string;
                if(s1 != null)
                {
                    if(s1 == "CarBody")
                    {
					    // Both shake vectors scale with the length of the contact velocity. A
					    // speed of 2 gives (2, 2) and (10, 10), and 100 is passed unchanged as the
					    // first argument.
					    m_xGame.m_xRenderManager.m_xCamera.Shake(100, new Vector2(1, 1) * new Vector2(xPoint.Velocity.Length(), xPoint.Velocity.Length()), new Vector2(5, 5) * new Vector2(xPoint.Velocity.Length(), xPoint.Velocity.Length()));
                    }
                }
                
				base.Add (xPoint);
			}

			public override void Persist(ContactPoint xPoint)
			{
				base.Persist (xPoint);
			}

			public override void Remove(ContactPoint xPoint)
			{
				base.Remove (xPoint);
			}

			public override void Result(ContactResult xPoint)
			{
				base.Result (xPoint);
			}
		}
		
    }
}
