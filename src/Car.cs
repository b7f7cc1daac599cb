using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Box2DX.Collision;
using Box2DX.Dynamics;
namespace ObsaRa
{
    //===========================================================================================================
    // DESCRIPTION
    // This is the main player in the game. The car uses a physics model set up in SetUpCar() and the wheels are tied
    // to the body using prismatic joints that keep the wheels orientation and distance joints, since the suspension
    // is based on springs.
    // The car has a LOT of parameter that drives its behaviours, maxspeed, suspensiondamping, different forces for reactions and
    // jumping but most would need a tweaker to just play around with until they feel perfect. But the main thing to remember in 
    // thisk class is that the car has two physical wheels that the car is connected to via their central positions and then a
    // rendering wheels that is connected revolutinary to the physical wheels. 
    //============================================================================================================

    public class Car : Avatar
    {
        //private data, engine drivers that can be tweaked
        private float m_fPrepareJumpingHZ = 1.5f; //jumping hz
        private float m_fReleaseJumpingHZ = 150.0f; // jumping hz
        private float m_fOriginalHZ = 10.0f; //suspension hz
        private float m_fDampingRatio = 2.5f; //how much it shakes
        private float m_fMaxWheelSpeed = 100000.0f; // max speed
        private float m_fHorsePower = 2200.0f; // impulse/torque driving it forward

        //private data, physies aspects and wheel position, this is crucial when using this car model as it will stick around with the 
        //same special offsets on specific props. As an example the wheelbase is defined as 3.5 meters and then two suspension offsets is outside that wheelbase
        //inorder to eliminate the free rotational it over compensated in desity
        private Box2DX.Common.Vector2 m_vLeftWheelPosition = new Box2DX.Common.Vector2(-2.0f, -1.0f); 
        private Box2DX.Common.Vector2 m_vRightWheelPosition = new Box2DX.Common.Vector2(1.5f, -1.0f); 
        private Box2DX.Common.Vector2 m_vLeftSuspension = new Box2DX.Common.Vector2(-0.1f, -0.5f); 
        private Box2DX.Common.Vector2 m_vRightSuspension = new Box2DX.Common.Vector2(0.1f, -0.5f); 
        private Box2DX.Common.Vector2 m_vFramePosition = new Box2DX.Common.Vector2(-0.3f, -0.1f); 

        //private data, internal variables and references
        private int m_iNumberOfSuspensionPieaces;

        private Body m_xVehicle;                            //reference to the main body
        private Body m_xLeftWheel, m_xRightWheel;           //reference to the physical wheels
        private Body m_xLeftWheelBig, m_xRightWheelBig;     //reference to the displayable wheels that has physical poperties too
        public PhysicalEntity m_xBodyEntity;                //reference to the main entity of the car
        public PhysicalEntity m_xLeftWheelEntity;           //reference to the left wheel
        public PhysicalEntity m_xRightWheelEntity;          //reference to the right wheel

        private NonPhysicalEntity m_xLeftSuspension, m_xRightSuspension;                 //reference to the left and right suspensions
        private NonPhysicalEntity m_xLeftWheelSuspension, m_xRightWheelSuspension;       //the two additional serilizer entities
        private NonPhysicalEntity m_xLeftUpperWheelSuspension, m_xRightUpperWheelSuspension;
        private NonPhysicalEntity m_xFrame;       //frame is the little downwards moving entity in between each wheel pair                         
        private NonPhysicalEntity[,] m_aaxSuspensionPieces;  //here the suspension are created as a grid multisorted array
        private NonPhysicalEntity m_xBackGround;  //the backdrop idea here is to place the lower half of the body BELOW the wheels

        //------------------------JOINTS----------------------------------------
        private PrismaticJoint m_xLeftJointPrismatic;      //THis joint doesnt affect the physics but manages the wheels orientation
        private PrismaticJoint m_xRightJointPrismatic;     //THis joint doesnt affect the physics but manages the wheels orientation

        private DistanceJoint m_xLeftJointDistance;     //lets assume the purpuse of the suspension for now
        private DistanceJoint m_xRightJointDistance;    //lets assume the purpuse of the suspension for now

        private RevoluteJoint m_xLeftJointRevolute;     //the one controlling the fake hinge of the renderable wheels
        private RevoluteJoint m_xRightJointRevolute;    //the one controlling the fake hinge of the renderable wheels

        //-------------flags------------------
        bool m_bHandBrake;              //indicator that handbrake is on
        bool m_bJumping;                //indicator that the car is jumping
        float m_fLeftHandBrakeAngle;    //storing the angle where the hanbreak can be locked, this will prevent rotation do gravity
        float m_fRightHandBrakeAngle;   //so we can rotate without the wheels rotating with it
        bool m_bNosRight;               //flags for nos regarding direction
        bool m_bNosLeft;                //basically just flags for nos delta regarding direction
        float m_fControllerRT;          //input used to increase the wheels toridal force for esttimating the audio treshold
        float m_fControllerLT;          //also input used to increase the wheels toridal force for esttimating the audio treshold

        float m_fLeftLastReactionForce;
        float m_fRightLastReactionForce;
        float m_fLeftMaxLenght;
        float m_fRightMaxLenght;

        // -------------------sound--------------------------------
        private Cue m_xEngineSound;                     // main engine sound
        private Cue m_xLeftSuspensionSound;             // left suspension sound
        private Cue m_xRightSuspensionSound;            // right suspension sound

        private float m_fLeftLast;                      //this is a indirect dampening filter for smoothing the audio output
        private float m_fLeftLastPitch;                 //this is a indirect dampening filter for smoothing the audio output

        private float m_fRightLast;                     //this is a indirect dampening filter for smoothing the audio output
        private float m_fRightLastPitch;                //this is a indirect dampening filter for smoothing the audio output

        //bounds that we cant pass
        private float m_fBoundsX;
        private float m_fBoundsY;
        private float m_fBoundsW;
        private float m_fBoundsH;

        //number of cars created
        private static int m_iCarID;

        //===========================================================================================
        //accessors
        public override Vector2 Velocity
        {
            get { return m_xBodyEntity.Velocity; }
            set { base.Velocity = value; }
        }

        //===========================================================================================
        //SetUpCar() - Setup Box2D car
        //get vertices
        //===========================================================================================
        private void SetUpCar()
        {
            float fS = 0.0055f;

            //get vertices
            List<Vector2> avVertices = new List<Vector2>();
            avVertices.Add(new Vector2(-115.557f, 325.479f) * fS);
            avVertices.Add(new Vector2(-29.307f, 291.698f) * fS);
            avVertices.Add(new Vector2(110.211f, 283.689f) * fS);
            avVertices.Add(new Vector2(245.46f, 189.22f) * fS);
            avVertices.Add(new Vector2(420.495f, 165.645f) * fS);
            avVertices.Add(new Vector2(438.35f, 136.414f) * fS);
            avVertices.Add(new Vector2(429.779f, 7.125f) * fS);
            avVertices.Add(new Vector2(250.301f, 29.153f) * fS);
            avVertices.Add(new Vector2(-40.057f, 25.314f) * fS);
            avVertices.Add(new Vector2(-287.076f, 29.225f) * fS);
            avVertices.Add(new Vector2(-497.015f, 90.768f) * fS);
            avVertices.Add(new Vector2(-534.094f, 123.612f) * fS);
            avVertices.Add(new Vector2(-534.094f, 198.558f) * fS);
            avVertices.Add(new Vector2(-494.447f, 255.744f) * fS);


            float fDensity = 20.0f;
            float fFriction = 0.30f;
            float fRestitution = 0.0f;

            // The last argument -1 appears to match the wheels' collision group; the vertices
            // above are multiplied by fS = 0.0055, e.g. 438.35 becomes about 2.41 units.
            m_xBodyEntity = m_xGame.m_xEntityManager.CreateEntity(avVertices, fDensity, fFriction, fRestitution, false, -1);
            m_xBodyEntity.Position = new Vector2(-34.7f, 3.0f);

            m_xVehicle = m_xBodyEntity.Body;

            // Left and Right wheel
            CircleDef xCircleDef = new CircleDef();
            xCircleDef.Density = 40.0f;
            xCircleDef.Radius = 0.18608f;
            xCircleDef.Friction = 1.0f;
            // A negative group index keeps these wheels from colliding with the body and the other
            // parts in group -1.
            xCircleDef.Filter.GroupIndex = -1;
            BodyDef xBodyDef = new BodyDef();
            xBodyDef.AllowSleep = false;

            xBodyDef.Position = m_xVehicle.GetPosition() + m_vRightWheelPosition;
            m_xRightWheel = m_xGame.m_xEntityManager.m_xB2World.CreateBody(xBodyDef);
            m_xRightWheel.CreateShape(xCircleDef);
            m_xRightWheel.SetMassFromShapes();

            xBodyDef.Position = m_xVehicle.GetPosition() + m_vLeftWheelPosition;
            m_xLeftWheel = m_xGame.m_xEntityManager.m_xB2World.CreateBody(xBodyDef);
            m_xLeftWheel.CreateShape(xCircleDef);
            m_xLeftWheel.SetMassFromShapes();

            //Left and Right wheel big
            CircleDef xCircleDefBig = new CircleDef();
            xCircleDefBig.Density = 1.0f;
            xCircleDefBig.Radius = 1.0f;
            xCircleDefBig.Friction = 100.0f;
            // Both wheel sizes share group -1, so the big and small wheels never collide with each
            // other or with the body.
            xCircleDefBig.Filter.GroupIndex = -1;
            BodyDef xBodyDefBig = new BodyDef();
            xBodyDefBig.AllowSleep = false;

            xBodyDefBig.Position = m_xVehicle.GetPosition() + m_vRightWheelPosition;
            xBodyDefBig.IsBullet = false;
            m_xRightWheelBig = m_xGame.m_xEntityManager.m_xB2World.CreateBody(xBodyDefBig);
            m_xRightWheelBig.CreateShape(xCircleDefBig);
            m_xRightWheelBig.SetMassFromShapes();

            xBodyDefBig.Position = m_xVehicle.GetPosition() + m_vLeftWheelPosition;
            xBodyDefBig.IsBullet = false;
            m_xLeftWheelBig = m_xGame.m_xEntityManager.m_xB2World.CreateBody(xBodyDefBig);
            m_xLeftWheelBig.CreateShape(xCircleDefBig);
            m_xLeftWheelBig.SetMassFromShapes();

            // Joints prismatic
            PrismaticJointDef xJointDef = new PrismaticJointDef();
            // The axis works out to (0,-1), which keeps each wheel sliding along the body's local
            // vertical.
            Box2DX.Common.Vector2 vAxisLeftWheel = m_xLeftWheel.GetPosition() + new Box2DX.Common.Vector2(0.0f, -1.0f) - m_xLeftWheel.GetPosition();
            vAxisLeftWheel.Normalize();
            xJointDef.Initialize(m_xVehicle, m_xLeftWheel, m_xLeftWheel.GetWorldCenter(), vAxisLeftWheel);
            xJointDef.CollideConnected = false;
            xJointDef.LowerTranslation = -0.8f;
            xJointDef.UpperTranslation = 0.2f;
            xJointDef.EnableLimit = true;
            xJointDef.EnableMotor = true;
            
            // The travel range is |-0.8 - 0.2| = 1.0; both sides share it because both prismatic
            // joints use the same limits.
            m_fLeftMaxLenght = m_fRightMaxLenght = Math.Abs(xJointDef.LowerTranslation - xJointDef.UpperTranslation);
            m_xLeftJointPrismatic = (PrismaticJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(xJointDef);

            Box2DX.Common.Vector2 vAxisRightWheel = m_xRightWheel.GetPosition() + new Box2DX.Common.Vector2(0.0f, -1.0f) - m_xRightWheel.GetPosition();
            vAxisRightWheel.Normalize();
            // This reuses the definition, so the right joint gets the same -0.8..0.2 limits and
            // motor setting as the left.
            xJointDef.Initialize(m_xVehicle, m_xRightWheel, m_xRightWheel.GetWorldCenter(), vAxisRightWheel);
            xJointDef.CollideConnected = false;
            m_xRightJointPrismatic = (PrismaticJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(xJointDef);

            // joints distance
            DistanceJointDef xDistanceJointDef = new DistanceJointDef();
            // The anchors are one unit apart, which sets the rest length of the spring.
            xDistanceJointDef.Initialize(m_xVehicle, m_xLeftWheel, m_xLeftWheel.GetWorldCenter(), m_xLeftWheel.GetWorldCenter() + new Box2DX.Common.Vector2(0.0f, 1.0f));
            xDistanceJointDef.CollideConnected = false;
            xDistanceJointDef.FrequencyHz = m_fOriginalHZ;
            xDistanceJointDef.DampingRatio = m_fDampingRatio;
            m_xLeftJointDistance = (DistanceJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(xDistanceJointDef);

            // Frequency and damping are carried over from the left definition because the same
            // object is reused.
            xDistanceJointDef.Initialize(m_xVehicle, m_xRightWheel, m_xRightWheel.GetWorldCenter(), m_xRightWheel.GetWorldCenter() + new Box2DX.Common.Vector2(0.0f, 1.0f));
            xDistanceJointDef.CollideConnected = false;

            m_xRightJointDistance = (DistanceJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(xDistanceJointDef);

            // joints revolute
            RevoluteJointDef xRevoluteJointDef = new RevoluteJointDef();

            // The big wheel hangs on the small wheel's centre; the small wheel takes the
            // suspension and the big wheel takes the spin and drive torque.
            xRevoluteJointDef.Initialize(m_xLeftWheel, m_xLeftWheelBig, m_xLeftWheel.GetWorldCenter() );
            xRevoluteJointDef.CollideConnected = false;
            m_xLeftJointRevolute = (RevoluteJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(xRevoluteJointDef);

            xRevoluteJointDef.Initialize(m_xRightWheel, m_xRightWheelBig, m_xRightWheel.GetWorldCenter() );
            xRevoluteJointDef.CollideConnected = false;

            m_xRightJointRevolute = (RevoluteJoint)m_xGame.m_xEntityManager.m_xB2World.CreateJoint(xRevoluteJointDef);
        }

        //===========================================================================================
        //Init() - Car initialization
        //initialize instance of car
        //===========================================================================================
        public override void Init()
        {
            base.Init();

            //start engine sound
            m_xEngineSound = m_xGame.m_xSoundBank.GetCue("BilLjudet");
            m_xEngineSound.Play();

            //start suspension sounds sound
            m_xLeftSuspensionSound = m_xGame.m_xSoundBank.GetCue("SuspensionLeft");
            m_xRightSuspensionSound = m_xGame.m_xSoundBank.GetCue("SuspensionRight");
            m_xLeftSuspensionSound.Play();
            m_xRightSuspensionSound.Play();

            //Pause them
            m_xLeftSuspensionSound.SetVariable("SuspLeftForce", 0);
            m_xRightSuspensionSound.SetVariable("SuspRightForce", 0);
            m_xLeftSuspensionSound.SetVariable("SuspLeftPitch", 0);
            m_xRightSuspensionSound.SetVariable("SuspRightPitch", 0);


            //Here we set up the different facets of suspension that actually do not aid the primary function, 
            //the suspensioning, but adds to the aesthetics and visual quality of the model, I would almost prefere having
            //a mesh here, so we could get better block details that tags into textures, but the shape is satisfying enough
            if (m_xGame.m_xOptions.NumberOfPlayers == 1)
            {
                m_iNumberOfSuspensionPieaces = 6;
            }
            else if (m_xGame.m_xOptions.NumberOfPlayers == 2)
            {
                m_iNumberOfSuspensionPieaces = 3;
            }
            else
            {
                m_iNumberOfSuspensionPieaces = 0;
            }

            //first create a array the size of left and right two grids
            m_aaxSuspensionPieces = new NonPhysicalEntity[2,m_iNumberOfSuspensionPieaces];
            
            // background
            m_xBackGround = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();

            // frame
            m_xFrame = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();


            m_xLeftSuspension = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
            m_xRightSuspension = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
            m_xRightWheelSuspension = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
            m_xLeftWheelSuspension = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
            m_xRightUpperWheelSuspension = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
            m_xLeftUpperWheelSuspension = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();

            //next create all left and right suspension objects
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < m_iNumberOfSuspensionPieaces; i++)
                {
                    m_aaxSuspensionPieces[j,i] = m_xGame.m_xEntityManager.CreateEntity<NonPhysicalEntity>();
                    m_aaxSuspensionPieces[j,i].Size = new Vector2(0.4f, 0.2f);
                    m_aaxSuspensionPieces[j,i].TextureID = m_xGame.m_xTextureManager.GetTexture("SuspensionPiece").ID;
                    m_aaxSuspensionPieces[j,i].Enable = true;
                }
            }

            m_xRightUpperWheelSuspension.Enable = m_xLeftUpperWheelSuspension.Enable = m_xLeftSuspension.Enable = m_xRightSuspension.Enable = m_xLeftWheelSuspension.Enable = m_xRightWheelSuspension.Enable = true;
            m_xFrame.Enable = true;

            // frame
            m_xFrame.TextureID = m_xGame.m_xTextureManager.GetTexture("frame").ID;
            m_xFrame.Size = new Vector2(1.75f, 1.0f);

            m_xRightUpperWheelSuspension.TextureID = m_xLeftUpperWheelSuspension.TextureID = m_xRightWheelSuspension.TextureID = m_xLeftWheelSuspension.TextureID = m_xLeftSuspension.TextureID = m_xRightSuspension.TextureID = m_xGame.m_xTextureManager.GetTexture("black").ID;

            m_xRightUpperWheelSuspension.Size = m_xLeftUpperWheelSuspension.Size = new Vector2(0.085f, 1.0f);
            m_xRightWheelSuspension.Size = m_xLeftWheelSuspension.Size = new Vector2(0.1f, 1.0f);
            //a dual steel bar system, left and right padding for the wheel
            m_xLeftSuspension.Size = m_xRightSuspension.Size = new Vector2(0.2f, 1.0f);

            // The bodies must exist before the wheel entities below are given them, and before
            // RenderCar touches m_xBodyEntity.
            SetUpCar();

            //left and right physical wheel model  
            m_xLeftWheelEntity = m_xGame.m_xEntityManager.CreateEntity<PhysicalEntity>();
            m_xRightWheelEntity = m_xGame.m_xEntityManager.CreateEntity<PhysicalEntity>();

            //left and right wheel model
            m_xLeftWheelEntity.Body = m_xLeftWheelBig;
            m_xRightWheelEntity.Body = m_xRightWheelBig;

            //left and right wheel texture
            m_xRightWheelEntity.TextureID = m_xGame.m_xTextureManager.GetTexture("weel").ID;
            m_xLeftWheelEntity.TextureID = m_xGame.m_xTextureManager.GetTexture("weel").ID;

            //main car entity name and texture
            m_xBodyEntity.Name = "car";
            m_xBodyEntity.TextureID = m_xGame.m_xTextureManager.GetTexture("Car" + m_xGame.m_iCarSkin.ToString()).ID;

            //car background texture
            m_xBackGround.TextureID = m_xGame.m_xTextureManager.GetTexture("Car" + m_xGame.m_iCarSkin.ToString() + " back").ID;
            
            //car texture size
            m_xBodyEntity.TextureSize = new Vector2(0.225f, 0.15f);
            m_xBodyEntity.TextureOffset = new Vector2(0.5f, 0.125f);

            m_xBodyEntity.ResetTextureCoordinates();
            m_xRightWheelEntity.ResetTextureCoordinates();
            m_xLeftWheelEntity.ResetTextureCoordinates();
           
            //car background
            m_xBackGround.Size = m_xBodyEntity.Size;
            m_xBackGround.Enable = true;
            m_xBackGround.m_eShaderFlag = ElviliaEffect.Flag.SELF_ILLUM_AND_ALPHA;

            m_iCarID++;
            RenderCar(true);
            
            //wheel names and user data
            m_xRightWheelEntity.Name = "Wheel";
            m_xLeftWheelEntity.Name = "Wheel";
            // The user data ties the wheel body to its entity, for contact handling that looks up
            // the "Wheel" name.
            m_xRightWheelBig.SetUserData(m_xRightWheelEntity);
            m_xLeftWheelBig.SetUserData(m_xLeftWheelEntity);

            //set entity name for collision reference
            m_xBodyEntity.Name = "Car";

            //get the current level bounds for clamping the car inside the bounds
            m_fBoundsX = m_xGame.m_xGameProgress.m_axLevels[m_xGame.m_iLevelToLoad].m_xLevelData.m_fBoundsX;
            m_fBoundsY = m_xGame.m_xGameProgress.m_axLevels[m_xGame.m_iLevelToLoad].m_xLevelData.m_fBoundsY;
            m_fBoundsW = m_xGame.m_xGameProgress.m_axLevels[m_xGame.m_iLevelToLoad].m_xLevelData.m_fBoundsW;
            m_fBoundsH = m_xGame.m_xGameProgress.m_axLevels[m_xGame.m_iLevelToLoad].m_xLevelData.m_fBoundsH;

        }

        //===========================================================================================
        //RenderCar() - Render car
        //render all the entities
        //===========================================================================================
        public void RenderCar( bool bRender )
        {
            //set rendering on/off for all the entities
            m_xLeftUpperWheelSuspension.Enable =  m_xRightUpperWheelSuspension.Enable = m_xLeftWheelSuspension.Enable = m_xRightWheelSuspension.Enable = m_xBodyEntity.Enable = m_xLeftSuspension.Enable = m_xRightSuspension.Enable = m_xLeftWheelSuspension.Enable = m_xFrame.Enable = m_xRightWheelSuspension.Enable = m_xLeftWheelEntity.Enable = m_xRightWheelEntity.Enable = m_xBackGround.Enable = bRender;

            //left and right suspensions pieces
            int i, j;
            for (j = 0; j < 2; j++)
            {
                for (i = 0; i < m_iNumberOfSuspensionPieaces; i++)
                {
                    m_aaxSuspensionPieces[j,i].Enable = bRender;
                }
            }
        }

        //===========================================================================================
        //Position (accesor) - Position of the car
        //get/set the car position
        //===========================================================================================
        public override Vector2 Position
        {
            get{ return HelperFunctions.Box2dVector2ToXna( m_xVehicle.GetPosition() ); }
            set
            {
                // Position is set with angle 0; the two small wheels keep their offsets from the
                // body, as they were built.
                m_xVehicle.SetXForm(HelperFunctions.XnaVector2ToBox2d(value), 0.0f);

                m_xLeftWheel.SetXForm(HelperFunctions.XnaVector2ToBox2d(value) + m_vLeftWheelPosition, 0.0f);

                m_xRightWheel.SetXForm(HelperFunctions.XnaVector2ToBox2d(value) + m_vRightWheelPosition, 0.0f);
                // The big wheels come along, or their joints fling the car on the next step.
                m_xRightWheelBig.SetXForm(m_xRightWheel.GetPosition(), 0.0f);
                m_xLeftWheelBig.SetXForm(m_xLeftWheel.GetPosition(), 0.0f);
            }
        }

        //===========================================================================================
        //BoundingSphere (accesor)
        //get the bounding sphere
        //===========================================================================================
        public override Vector4 BoundingSphere
        {
            get{ return m_xBodyEntity.BoundingSphere ; }
        }

        //===========================================================================================
        //Handbrake() - Handbrake
        //locking the wheels
        //===========================================================================================
        void Handbrake()
        {
            //HUMBLE TAKE ON THE PINBALL
            //The normal behaviour for a pinball is that an humble error is always introduced to the trajactory, we 
            //do not allow this to happen, when we are braking.
            m_bHandBrake = true;
            // These angles are restored every frame in Update while the brake is held.
            m_fLeftHandBrakeAngle = m_xLeftWheelBig.GetAngle();
            m_fRightHandBrakeAngle = m_xRightWheelBig.GetAngle();
            // Setting both limits to zero and enabling them locks the big wheel against the small
            // wheel; these are internal joint fields written directly.
            m_xLeftJointRevolute._upperAngle = 0.0f;
            m_xLeftJointRevolute._lowerAngle = 0.0f;
            m_xRightJointRevolute._upperAngle = 0.0f;
            m_xRightJointRevolute._lowerAngle = 0.0f;
            m_xLeftJointRevolute._enableLimit = true;
            m_xRightJointRevolute._enableLimit = true;
            // The big wheels are reset to angle 0 right after their old angles are stored, and the
            // stored angles then hold for the rest of the braking.
            m_xRightWheelBig.SetXForm(m_xRightWheelBig.GetPosition(), 0);
            m_xLeftWheelBig.SetXForm(m_xLeftWheelBig.GetPosition(), 0);
        }

        //===========================================================================================
        //ReleaseHandbrake() - Release handbrake
        //release the lock
        //===========================================================================================
        void ReleaseHandbrake()
        {
            m_bHandBrake = false;
            // Only the limit is turned off; the zero limit angles stay set and are used again on
            // the next brake.
            m_xLeftJointRevolute._enableLimit = false;
            m_xRightJointRevolute._enableLimit = false;
        }

        //===========================================================================================
        //Input() - Input
        //handle input event
        //===========================================================================================
        public override bool Input(InputEvents eInputEvent)
        {
            switch( eInputEvent )
            {
                case InputEvents.ON_BUTTON_A_DOWN: //handbrake on
                {
                    m_xGame.m_xSoundBank.PlayCue("brake");
                    Handbrake();
                    // Spin is cleared after Handbrake() so the locked wheels do not carry old
                    // momentum into the limit.
                    m_xRightWheelBig.SetAngularVelocity(0);
                    m_xLeftWheelBig.SetAngularVelocity(0);
                }
                break;

                case InputEvents.ON_BUTTON_A_UP: //handbrake off
                {
                    m_xGame.m_xSoundBank.PlayCue("brake");
                    ReleaseHandbrake();
                }
                break;

                case InputEvents.ON_BUTTON_X_DOWN: // prepare jump
                {
                    PrepareJump();
                }
                break;

                case InputEvents.ON_BUTTON_X_UP: // release jump
                {
                    ReleaseJump();
                }
                break;
            }

            return true;
        }

        //===========================================================================================
        //UpdateNos() - Update Nos
        //apply impulse
        //===========================================================================================
        private void UpdateNos(float fDeltaTime)
        {
            // The unit vector along the car's heading; the impulse scales with fDeltaTime, so the
            // push per second does not depend on frame rate.
            Box2DX.Common.Vector2 vDirection = new Box2DX.Common.Vector2( (float)Math.Cos(m_xVehicle.GetAngle()), (float)Math.Sin(m_xVehicle.GetAngle()));
            if (m_bNosRight)
            {
                m_xVehicle.ApplyImpulse(vDirection * fDeltaTime * 5, m_xVehicle.GetWorldCenter());
            }
            if (m_bNosLeft)
            {
                m_xVehicle.ApplyImpulse(vDirection * -fDeltaTime * 5, m_xVehicle.GetWorldCenter());
            }
        }

        //===========================================================================================
        //Input() - Input
        //handle input event
        //===========================================================================================
        public override bool Input(InputEvents eInputEvent, float fValue)
        {
           switch( eInputEvent )
           { 
               case(InputEvents.CONTROLLER_RT ):
               {
                   m_fControllerRT = fValue;
                   // m_fControllerRT is stored even while braking so the engine pitch still
                   // follows the trigger.
                   if (!m_bHandBrake)
                   {
                       // Wheel speeds are negative when driving this way, so the test allows
                       // torque until the faster wheel reaches -m_fMaxWheelSpeed.
                       if (MathHelper.Max(m_xRightWheelBig.GetAngularVelocity(), m_xLeftWheelBig.GetAngularVelocity()) > -m_fMaxWheelSpeed)
                       {
                           // Torque goes only to the wheel that is spinning less in the drive
                           // direction, so both wheels are driven evenly rather than one running
                           // away.
                           if (m_xRightWheelBig.GetAngularVelocity() < m_xLeftWheelBig.GetAngularVelocity())
                           {
                               m_xLeftWheelBig.ApplyTorque(fValue * -m_fHorsePower);
                           }
                           else
                           {
                               m_xRightWheelBig.ApplyTorque(fValue * -m_fHorsePower);
                           }
                       }
                   }
               }
               break;

               case(InputEvents.CONTROLLER_LT ):
               {
                   m_fControllerLT = fValue;
                   
                   if( !m_bHandBrake )
                   {
                       // The mirror of the right-trigger rule: positive torque, limited by
                       // +m_fMaxWheelSpeed, applied to the slower wheel.
                       if (MathHelper.Min(m_xRightWheelBig.GetAngularVelocity(), m_xLeftWheelBig.GetAngularVelocity()) < m_fMaxWheelSpeed)
                       {
                           if (m_xRightWheelBig.GetAngularVelocity() > m_xLeftWheelBig.GetAngularVelocity())
                           {
                               m_xLeftWheelBig.ApplyTorque(fValue * m_fHorsePower);
                           }
                           else
                           {
                               m_xRightWheelBig.ApplyTorque(fValue * m_fHorsePower);
                           }
                       }
                   }
               }
               break;

               default:
               {
                    return false;
               }
               
           }

           return true;
        }

        //===========================================================================================
        //Input() - Input
        //handle input event
        //===========================================================================================
        public override bool Input(InputEvents eInputEvent, Vector2 vValue)
        {
            switch (eInputEvent)
            {
                case (InputEvents.CONTROLLER_LEFT_STICK):
                    {
                        // The tilt torque acts on the body alone; stick X of -1..1 gives up to
                        // ±15000.
                        m_xVehicle.ApplyTorque(vValue.X * -15000.0f);
                    }
                    break;
                default:
                    {
                        return false;
                    }
            }

            return true;
        }

        //===========================================================================================
        //PrepareJump() - Prepare jump
        //softer suspension
        //===========================================================================================
        private void PrepareJump()
        {
            // A low frequency softens the springs so the body sinks while the button is held.
            m_xLeftJointDistance._frequencyHz = m_fPrepareJumpingHZ;
            m_xRightJointDistance._frequencyHz = m_fPrepareJumpingHZ;
            m_xGame.m_xSoundBank.PlayCue("Crouch");
        }

        //===========================================================================================
        //ReleaseJump() - Release jump
        //stronger suspension
        //===========================================================================================
        private void ReleaseJump()
        {
            // A very high frequency stiffens the springs at once, and the stored compression
            // throws the car upward; m_bJumping keeps it for one Update.
            m_xLeftJointDistance._frequencyHz = m_fReleaseJumpingHZ;
            m_xRightJointDistance._frequencyHz = m_fReleaseJumpingHZ;
            m_xGame.m_xSoundBank.PlayCue("Jump");
            m_bJumping = true;
        }

        //===========================================================================================
        //Destroy() - Destroy this car
        //kill entities, bodies and stop sounds
        //===========================================================================================
        public override void Destroy()
        {
            //delete car from the world
            m_xGame.m_xEntityManager.m_xB2World.DestroyBody( m_xLeftWheel );
            m_xGame.m_xEntityManager.m_xB2World.DestroyBody( m_xRightWheel );

            //stop sounds
            m_xEngineSound.Stop(AudioStopOptions.Immediate);
            m_xLeftSuspensionSound.Stop(AudioStopOptions.Immediate);
            m_xRightSuspensionSound.Stop(AudioStopOptions.Immediate);

            //destroy all entities
            base.Destroy();
        }

        //===========================================================================================
        //SetSuspensionBetweenPositions() - Set entity between the two points
        //===========================================================================================
        public void SetSuspensionBetweenPositions(NonPhysicalEntity xEntity, Vector2 vPosition1, Vector2 vPosition2, int iSuspensionID)
        {
            Vector2 vDir = vPosition2 - vPosition1;
            float fLength = vDir.Length();
            Vector2 vNewPosition = (vPosition1 + vPosition2) * 0.5f;
            vDir.Normalize();
            Vector2 vUp = new Vector2(0, 1.0f);
            vUp.Normalize();
            float fAngle = HelperFunctions.GetAngle(vDir, vUp);

            // The bar keeps its width and is stretched along its length to span the two points.
            xEntity.Size = new Vector2(xEntity.Size.X, fLength);
            xEntity.Position = vNewPosition;
            xEntity.Rotation = -fAngle;


            // Only IDs 0 and 1 place the pieces; 2 to 5 move just the bar itself.
            if (iSuspensionID < 2)
            {
                for (int i = 0; i < m_iNumberOfSuspensionPieaces; i++)
                {
                    m_aaxSuspensionPieces[iSuspensionID, i].Rotation = -fAngle;
                    // The pieces are spread evenly from vPosition1 toward vPosition2 by index i
                    // out of the piece count.
                    m_aaxSuspensionPieces[iSuspensionID, i].Position = HelperFunctions.Interpolate(vPosition1, vPosition2, 0, m_iNumberOfSuspensionPieaces, i);
                }
            }
        }

        //===========================================================================================
        //UpdateSuspension() - Update suspension
        //handle unfunctional suspension so that we get cool visuals in the wheel framings 
        //===========================================================================================
        private void UpdateSuspension()
        {
            //car position and rotation
            m_xFrame.Position = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint( m_vFramePosition ) );
            m_xFrame.Rotation = m_xBodyEntity.Rotation;

            //setup offsets for suspensions left and right, for the wheels etc
            Vector2 vRightOfSuspension = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint(new Box2DX.Common.Vector2(m_vRightWheelPosition.X-0.45f, 0.65f)));
            Vector2 vLeftOfSuspension = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint(new Box2DX.Common.Vector2(m_vLeftWheelPosition.X+0.45f, 0.75f)));
            Vector2 vRightOfWheelOfSuspension = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint( m_vFramePosition + new Box2DX.Common.Vector2(0.2f,-0.4f) ) );
            Vector2 vLeftOfWheelOfSuspension = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint( m_vFramePosition + new Box2DX.Common.Vector2(-0.2f,-0.4f) ) );
            Vector2 vLeftUpperWheelOfSuspension = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint(m_vFramePosition + new Box2DX.Common.Vector2(-0.3f, -0.1f)));
            Vector2 vRightUpperWheelOfSuspension = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint(m_vFramePosition + new Box2DX.Common.Vector2(0.3f, -0.1f)));
            Vector2 vRightWheel = m_xRightWheelEntity.Position;
            Vector2 vLeftWheel = m_xLeftWheelEntity.Position;

            //setup all the suspension in between the above specified points
            SetSuspensionBetweenPositions(m_xRightSuspension, vRightOfSuspension, vRightWheel,0);
            SetSuspensionBetweenPositions(m_xLeftSuspension, vLeftOfSuspension, vLeftWheel,1);
            SetSuspensionBetweenPositions(m_xRightWheelSuspension, vRightOfWheelOfSuspension, vRightWheel,2);
            SetSuspensionBetweenPositions(m_xLeftWheelSuspension, vLeftOfWheelOfSuspension, vLeftWheel,3);
            SetSuspensionBetweenPositions(m_xLeftUpperWheelSuspension, vLeftUpperWheelOfSuspension, vLeftWheel, 4);
            SetSuspensionBetweenPositions(m_xRightUpperWheelSuspension, vRightUpperWheelOfSuspension, vRightWheel, 5);
        }

        //===========================================================================================
        //Update() - Update car
        //update transform and sound
        //calculates the orientation
        //===========================================================================================
        public override void Update(float fDeltaTime)
        {
            base.Update( fDeltaTime);

            //get the angle
            float fAngle = m_xVehicle.GetAngularVelocity();

            //faking a squaffing that makes the car FEEL a bit heavier
            fAngle *= 0.75f;

            //set the angle
            m_xVehicle.SetAngularVelocity(fAngle);   
            
            //set positions/angle
            m_xLeftWheelBig.SetXForm(m_xLeftWheel.GetPosition(), m_xLeftWheelBig.GetAngle());
            m_xRightWheelBig.SetXForm(m_xRightWheel.GetPosition(), m_xRightWheelBig.GetAngle());

            //clamp
            m_xLeftWheelBig.SetAngularVelocity(Box2DX.Common.Math.Clamp(m_xLeftWheelBig.GetAngularVelocity(), -100.0f, 100.0f));
            m_xRightWheelBig.SetAngularVelocity(Box2DX.Common.Math.Clamp(m_xRightWheelBig.GetAngularVelocity(), -100.0f, 100.0f));

            //audio driver, for now we use the wheels revolution speed
            float fRpm = Math.Abs(m_xLeftWheelBig.GetAngularVelocity());
            float fRightRpm = Math.Abs(m_xRightWheelBig.GetAngularVelocity());

            if (fRightRpm < fRpm)
            {
                fRpm = fRightRpm;
            }

            //some basic protection logic
            if (fRpm > 100.0f)
            {
                fRpm = 100.0f;
            }

            //engine sound
            float fLocalRpm = m_fControllerLT;
            if (m_fControllerRT > fLocalRpm)
            {
                fLocalRpm = m_fControllerRT;
            }

            fLocalRpm *= 100.0f;
            if (fLocalRpm < fRpm)
            {
                fRpm = fLocalRpm;
            }

            //push the values to the audio
            m_xEngineSound.SetVariable("EnginePitch", fRpm);

            //when jumping we hold out from doing anything on the suspension, its the value clamp that exists there that is to 
            //blame here and not us, 
            if( m_bJumping )
            {
                m_bJumping = false;
            }            
            //only restore friction when jump is done
            else if (m_xLeftJointDistance._frequencyHz > m_fOriginalHZ || m_xRightJointDistance._frequencyHz > m_fOriginalHZ)
            {
                m_xLeftJointDistance._frequencyHz = m_fOriginalHZ;
                m_xRightJointDistance._frequencyHz = m_fOriginalHZ;
            }
            
            //handle angles
            if (m_bHandBrake)
            {
                m_xLeftWheelBig.SetXForm(m_xLeftWheelBig.GetPosition(), m_fLeftHandBrakeAngle);
                m_xRightWheelBig.SetXForm(m_xRightWheelBig.GetPosition(), m_fRightHandBrakeAngle);
            }

            //update suspension
            UpdateSuspension();

            //background
            m_xBackGround.Position = HelperFunctions.Box2dVector2ToXna(m_xVehicle.GetWorldPoint(new Box2DX.Common.Vector2(-0.25f, 0.9f)));
            m_xBackGround.Rotation = m_xBodyEntity.Rotation;

            // suspension sound
            Box2DX.Common.Vector2 vDirLeft = m_xLeftWheel.GetPosition() - m_xVehicle.GetWorldPoint(m_vLeftSuspension);
            float fLenLeft = vDirLeft.Length();
            // The spring length is clamped to 1.91..1.97 and then mapped onto 0..100, e.g. 1.94
            // becomes 50; outside that narrow band the value sticks at 0 or 100.
            if (fLenLeft < 1.91f) fLenLeft = 1.91f;
            if (fLenLeft > 1.97f) fLenLeft = 1.97f;
            fLenLeft = HelperFunctions.Interpolate(0, 100.0f, 1.91f, 1.97f, fLenLeft);
            m_xLeftSuspensionSound.SetVariable("SuspLeftPitch", fLenLeft);

            // calculate "force" on suspension
            float fForce = HelperFunctions.Interpolate(0, 100.0f, 0, 5000.0f, m_xLeftJointDistance.ReactionForce.Length());

            if (fForce < 0)
            {
                fForce = 0;
            }
            if (fForce > 100.0f)
            {
                fForce = 100.0f;
            }
            // The force may rise at once but can fall by at most 5 per frame, so a spike decays
            // over up to 20 frames instead of cutting the sound off; m_fLeftLast carries the value
            // between frames.
            if (fForce < m_fLeftLast - 5)
            {
                fForce = m_fLeftLast - 5;
            }

            m_fLeftLast = fForce;

            m_xLeftSuspensionSound.SetVariable("SuspLeftForce", fForce);
            // This overwrites the length-based pitch set a few lines above, so the pitch heard on
            // this cue is 100 minus the force, e.g. a force of 30 gives a pitch of 30 -> 70.
            m_xLeftSuspensionSound.SetVariable("SuspLeftPitch", 100.0f - fForce);

            // suspension sound
            Box2DX.Common.Vector2 vDirRight = m_xRightWheel.GetPosition() - m_xVehicle.GetWorldPoint(m_vRightSuspension);
            float fLenRight = vDirRight.Length();
            if (fLenRight < 1.91f) fLenRight = 1.91f;
            if (fLenRight > 1.97f) fLenRight = 1.97f;
            fLenRight = HelperFunctions.Interpolate(0, 100.0f, 1.91f, 1.97f, fLenRight);
            m_xRightSuspensionSound.SetVariable("SuspRightPitch", fLenRight);

            // calculate "force" on suspension
            fForce = HelperFunctions.Interpolate(0, 100.0f, 0, 5000.0f, m_xRightJointDistance.ReactionForce.Length());

            if (fForce < 0)
            {
                fForce = 0;
            }
            if (fForce > 100.0f)
            {
                fForce = 100.0f;
            }
            // Same release limit as the left side: a rise is passed through, a fall is limited to
            // 5 per frame.
            if (fForce < m_fRightLast - 5)
            {
                fForce = m_fRightLast - 5;
            }

            m_fRightLast = fForce;

            m_xRightSuspensionSound.SetVariable("SuspRightForce", fForce);
            // As on the left, this replaces the length-based pitch, so only 100 minus the force
            // reaches the cue.
            m_xRightSuspensionSound.SetVariable("SuspRightPitch", 100.0f - fForce);

            CheckOutOfBounds();
        } //===Update()===

        //===========================================================================================
        //CheckOutOfBounds() - Check out of bounds
        //reload the level when the car leaves the bounds
        //===========================================================================================
		public void CheckOutOfBounds()
        {
            Box2DX.Common.Vector2 vPosition = m_xVehicle.GetPosition();
            // Leaving past the left edge, past the right edge (X + W) or below Y - H reloads the
            // level; there is no test against the top, so the car may fly above the bounds without
            // a reload.
            if (vPosition.X < m_fBoundsX || vPosition.X > m_fBoundsX + m_fBoundsW || vPosition.Y < m_fBoundsY - m_fBoundsH)
            {
                // The reload only happens while the play state is current, so a car updated during
                // another state (a menu or a load) cannot trigger a state change.
                PlayLevelState xPlayLevelState = m_xGame.m_xStateManager.CurrentState as PlayLevelState;

                if (xPlayLevelState == null)
                {
                    return;
                }
                // This runs inside Update, so the state change is requested mid-frame; the rest of
                // this car's Update has already finished by this point.
                m_xGame.m_xStateManager.ChangeState("LoadLevelState");
            }
        }

    }// === class Car ===
} // === namespace ObsaRa ===
