using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Core.Animations;

namespace Belsavel.Game
{
    /// <summary>
    /// Represents one section of a conveyor belt
    /// </summary>
    public class ConveyorBeltSection : MonoBehaviour
    {
        /// <summary>
        /// Particle data for each direction
        /// </summary>
        class ParticleInfo
        {
            public string particleName;
            public float rotation;

            public ParticleInfo(string particleName_, float rotation_)
            {
                particleName = particleName_;
                rotation = rotation_;
            }
        }

        /// <summary>
        /// Underlying message for the conveyor belt section
        /// </summary>
        public ConveyorBeltSectionMessage message;

        /// <summary>
        /// Holds outlet portal game object as child
        /// </summary>
        GameObject _portalGameObject;
        /// <summary>
        /// Holds section mesh renderer as child
        /// </summary>
        GameObject _sectionGameObject;

        /// <summary>
        /// Material name for the current direction of the section
        /// </summary>
        string _sectionMaterialName;

        GameObject _particleGameObject;

        /// <summary>
        /// Pass in the direction this section points to and whether or not it's a start portal
        /// </summary>
        /// <returns>The prefab name for the portal</returns>
        /// <param name="direction">Direction.</param>
        static string PortalPrefabName(ConveyorBeltDirection direction, bool isStart)
        {
            // A start portal is named for the side items come from, so a belt moving Right starts
            // with Portal_Left_Out. An end portal is named for the direction of travel.
            if (isStart)
            {
                switch (direction)
                {
                    case ConveyorBeltDirection.Right:
                        return "Portal_Left_Out";                        
                    case ConveyorBeltDirection.Left:
                        return "Portal_Right_Out";                        
                    case ConveyorBeltDirection.Down:
                        return "Portal_Up_Out";                        
                    case ConveyorBeltDirection.Up:
                        return "Portal_Down_Out";                        
                }
            }
            else
            {
                switch (direction)
                {
                    case ConveyorBeltDirection.Right:
                        return "Portal_Right_In";
                    case ConveyorBeltDirection.Left:
                        return "Portal_Left_In";
                    case ConveyorBeltDirection.Down:
                        return "Portal_Down_In";
                    case ConveyorBeltDirection.Up:
                        return "Portal_Up_In";
                }
            }

            // Diagonal directions and None have no portal prefab and give null.
            return null;
        }

        /// <summary>
        /// For each direction, returns corresponding material
        /// </summary>
        /// <returns>The material name.</returns>
        /// <param name="direction">Direction.</param>
        static string SectionMaterialName(ConveyorBeltDirection direction)
        {
            string materialName;
            // The cache check uses ContainsKey rather than a null test, so a direction cached with
            // a null name returns null without running the switch again.
            _sectionMaterialNames.TryGetValue(direction, out materialName);
            
            // Only has to do set this up once
            if (_sectionMaterialNames.ContainsKey(direction))
                return materialName;

            
            // None, or any direction not listed, leaves materialName null. That null is cached,
            // and SetMeshRendererMaterial skips it.
            switch (direction)
	        {
                case ConveyorBeltDirection.Up:
                    materialName = "conveyor_belt_up_material";
                    break;
                case ConveyorBeltDirection.Right:
                    materialName = "conveyor_belt_right_material";
                    break;
                case ConveyorBeltDirection.Down:
                    materialName = "conveyor_belt_down_material";
                    break;
                case ConveyorBeltDirection.Left:
                    materialName = "conveyor_belt_left_material";
                    break;
                case ConveyorBeltDirection.UpRight:
                    materialName = "conveyor_belt_up_right_material";
                    break;
                case ConveyorBeltDirection.UpLeft:
                    materialName = "conveyor_belt_up_left_material";
                    break;
                case ConveyorBeltDirection.DownRight:
                    materialName = "conveyor_belt_down_right_material";
                    break;
                case ConveyorBeltDirection.DownLeft:
                    materialName = "conveyor_belt_down_left_material";
                    break;
                case ConveyorBeltDirection.RightUp:
                    materialName = "conveyor_belt_right_up_material";
                    break;
                case ConveyorBeltDirection.RightDown:
                    materialName = "conveyor_belt_right_down_material";
                    break;
                case ConveyorBeltDirection.LeftUp:
                    materialName = "conveyor_belt_left_up_material";
                    break;
                case ConveyorBeltDirection.LeftDown:
                    materialName = "conveyor_belt_left_down_material";
                    break;
            }

            // Cache it so we need less string concatenations
            _sectionMaterialNames.Add(direction, materialName);
            return materialName;
        }

        static ParticleInfo SectionParticleName(ConveyorBeltDirection direction)
        {
            ParticleInfo particleInfo = null;
            _sectionParticleInfo.TryGetValue(direction, out particleInfo);

            if (particleInfo != null)
                return particleInfo;
            
            switch (direction)
            {
                case ConveyorBeltDirection.Up:
                    // Rotations are in degrees with Up at 0: Right is 270, Down is 180 and Left is
                    // 90.
                    particleInfo = new ParticleInfo("CONVEYOR_WIND", 0);
                    break;
                case ConveyorBeltDirection.Right:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND", 270);
                    break;
                case ConveyorBeltDirection.Down:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND", 180);
                    break;
                case ConveyorBeltDirection.Left:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND", 90);
                    break;
                case ConveyorBeltDirection.UpRight:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_R", 0);
                    break;
                case ConveyorBeltDirection.UpLeft:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_L", 0);
                    break;
                case ConveyorBeltDirection.DownRight:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_L", 180);
                    break;
                case ConveyorBeltDirection.DownLeft:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_R", 180);
                    break;
                case ConveyorBeltDirection.RightUp:
                     // 270 - 360 is -90, the same heading as 270.
                     particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_L", 270 - 360);
                    break;
                case ConveyorBeltDirection.RightDown:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_R", 270 - 360);
                    break;
                case ConveyorBeltDirection.LeftUp:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_R", 90);
                    break;
                case ConveyorBeltDirection.LeftDown:
                    particleInfo = new ParticleInfo("CONVEYOR_WIND_TURN_L", 90);
                    break;
            }

            _sectionParticleInfo.Add(direction, particleInfo);
            return particleInfo;
        }

        /// <summary>
        /// Both caches are shared by every section. They are filled lazily, once per direction, and
        /// never cleared.
        /// </summary>
        static Dictionary<ConveyorBeltDirection, string> _sectionMaterialNames = new Dictionary<ConveyorBeltDirection, string>();
        static Dictionary<ConveyorBeltDirection, ParticleInfo> _sectionParticleInfo = new Dictionary<ConveyorBeltDirection, ParticleInfo>();

        /// <summary>
        /// Makes a section based on a message
        /// </summary>
        /// <returns>The section.</returns>
        /// <param name="sectionMessage">Section message.</param>
        public static ConveyorBeltSection MakeSection(ConveyorBeltSectionMessage sectionMessage, ConveyorBeltType conveyorBeltType, Vector3 position)
        {
            GameObject gameObject = new GameObject("ConveyerBeltSection");
            gameObject.AddComponent<ConveyorBeltSection>();
            gameObject.transform.position = position;

            ConveyorBeltSection conveyorBeltSection = gameObject.GetComponent<ConveyorBeltSection>();                                
            conveyorBeltSection.message = sectionMessage;

            return conveyorBeltSection;
        }

        /// <summary>
        /// Sets up the game objects.
        /// </summary>
        public void SetupGameObjects(bool isPortal, bool isStartPortal)
        {
            if (isPortal)
            {
                string portalPrefab = PortalPrefabName(message.direction, isStartPortal);
                // The field is set only when the loader calls back.
                PrefabLoader.InstantiateOnObject(this.gameObject, portalPrefab, delegate(GameObject loadedObject) {
                    _portalGameObject = loadedObject;
                });
            }

            _sectionMaterialName = SectionMaterialName(message.direction);            

            PrefabLoader.InstantiateOnObject(this.gameObject, "conveyor_belt_section", delegate(GameObject loadedObject) {
                _sectionGameObject = loadedObject;
                // The field is read at callback time, so a direction change made while the prefab
                // was loading still gets its material.
                SetMeshRendererMaterial(_sectionGameObject, _sectionMaterialName);
                CreateParticle();
            });
        }

        void CreateParticle()
        {
            if (_particleGameObject != null)
            {
                GameObject.Destroy(_particleGameObject);
            }

            // Destroy only takes effect at the end of the frame, so the reference is cleared here
            // to make the null test above hold at once.
            _particleGameObject = null;
        }

        /// <summary>
        /// Sets the mesh renderer material.
        /// </summary>
        /// <param name="gameObject">Game object.</param>
        /// <param name="materialName">Material name.</param>
        void SetMeshRendererMaterial(GameObject gameObject, string materialName)
        {
            // Any null input or a missing renderer makes this a no-op. That matters because the
            // section prefab may not have been attached yet.
            if(gameObject == null)
                return;

            if(materialName == null) 
                return;

            MeshRenderer meshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();

            if(meshRenderer == null) 
                return;

            MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, materialName, meshRenderer);
        }

        /// <summary>
        /// Updates the rendering of section and adjusts the direction depending on what section is behind it (if any)
        /// </summary>
        /// <param name="previousSection">Previous section.</param>
        public void UpdateWithAdjacentSections(ConveyorBeltSection previousSection, ConveyorBeltSection nextSection)
        {
            ConveyorBeltDirection newDirection = Direction(previousSection, nextSection);
            // This is written before the portal update and the material lookup below, since
            // UpdatePortal and SectionMaterialName both read message.direction.
            message.direction = newDirection;

            // Update inlet and outlet portals
            if (previousSection == null)
            {
                // A section with no neighbour on either side also lands here and gets only a start
                // portal.
                UpdatePortal(true);
            }         
            else if (nextSection == null)
            {
                UpdatePortal(false);
            }
            else if (this._portalGameObject != null)
            {
                // Not a portal anymore, so destroy this
                Destroy(this._portalGameObject);
                // Cleared so the field no longer refers to an object queued for destruction.
                this._portalGameObject = null;
            }

            // Update material
            _sectionMaterialName = SectionMaterialName(message.direction);

            // This is null until the section prefab has loaded, so the material is skipped here.
            // The load callback in SetupGameObjects then applies whatever _sectionMaterialName
            // holds at that time.
            if (this._sectionGameObject != null)
            {
                SetMeshRendererMaterial(this._sectionGameObject, this._sectionMaterialName);
                CreateParticle();
            }
        }

        void UpdatePortal(bool isStart)
        {
            string portalPrefab = PortalPrefabName(message.direction, isStart);
            // The old portal is destroyed at once, but the field is replaced only when the loader
            // calls back with the new one.
            if (this._portalGameObject != null)
            {
                Destroy(this._portalGameObject);
            }

            PrefabLoader.InstantiateOnObject(this.gameObject, portalPrefab, delegate(GameObject loadedObject) {
                _portalGameObject = loadedObject;
            });
        }

        /// <summary>
        /// Directions the section is pointing if only one other section was considered
        /// </summary>
        /// <returns>The direction according to another seciton.</returns>
        /// <param name="previousSection">Previous section.</param>
        public ConveyorBeltDirection DirectionFromPrevious(ConveyorBeltSection previousSection)
        {
            // Same column (so up or down)
            if (this.message.x == previousSection.message.x)
            {
                // A y that grows from previous to this reads as Down, so rows count downward:
                // previous (4,2) and this (4,3) give Down. Equal positions give Up.
                if (this.message.y > previousSection.message.y)
                {
                    return ConveyorBeltDirection.Down;
                }
                else 
                {
                    return ConveyorBeltDirection.Up;
                }
            }
            else if (this.message.x > previousSection.message.x)
            {
                // Once the columns differ, y is ignored, so a diagonal neighbour reads as Right or
                // Left.
                return ConveyorBeltDirection.Right;
            }
            else
            {
                return ConveyorBeltDirection.Left;
            }
        }                       	

        /// <summary>
        /// Returns the position where the conveyer belts are pointing at.
        /// </summary>
        public ConveyorBeltDirection Direction(ConveyorBeltSection previousSection, ConveyorBeltSection nextSection)
        {
            ConveyorBeltDirection direction = ConveyorBeltDirection.None;
            ConveyorBeltDirection nextDirection = ConveyorBeltDirection.None;

            // DirectionFromPrevious never returns None, so below direction and nextDirection are
            // None exactly when the matching neighbour is null.
            if (previousSection != null)
            {       	
                // Only reached with a non-null neighbour, which DirectionFromPrevious dereferences
                // without a check.
                direction = DirectionFromPrevious(previousSection);
            }

            // With this section at (2,3) and the next at (3,3), the next section treats this one
            // as its previous and yields Right.
            if (nextSection != null)
            {
                /*
                 * Calculating the next direction is different. We don't want the direction of the path from the current
                 * section to the next section. We care about whether the current section would float "in air". So we want
                 * the direction of the path from the next section to the current section (there should never be a case
                 * because of rollover validation where there are two adjacent sections pointing opposite directions from
                 * one another).
                 */                
                nextDirection = nextSection.DirectionFromPrevious(this);
            }

            // Bit 2 marks a previous section and bit 1 a next one, so both present gives 3 and
            // neither gives 0. Only the zero case is tested here; the other cases go by the None
            // checks below.
            int type = ((previousSection == null) ? 0 : 2) | ((nextSection == null) ? 0 : 1);

            if (type == 0)
            {
                // On their own
                return message.direction;
            }
            else if (direction == ConveyorBeltDirection.None)
            {
                // Has next, no previous
                return nextDirection;                
            }
            else if (nextDirection == ConveyorBeltDirection.None)
            {
                // Has previous, no next
                return direction;
            }

            // have both! Double-sided transitions
            switch (direction)
            {
                // Corner names read incoming then outgoing, so Up then Left gives UpLeft. A
                // straight run such as Up then Up matches no inner case, breaks out and returns
                // direction at the end.
                case ConveyorBeltDirection.Up:
                    switch (nextDirection)
                    {
                        case ConveyorBeltDirection.Left:
                            return ConveyorBeltDirection.UpLeft;
                        case ConveyorBeltDirection.Right:
                            return ConveyorBeltDirection.UpRight;                            
                    }
                    break;
                case ConveyorBeltDirection.Down:                    
                    switch (nextDirection)
                    {
                        case ConveyorBeltDirection.Left:
                            return ConveyorBeltDirection.DownLeft;
                        case ConveyorBeltDirection.Right:
                            return ConveyorBeltDirection.DownRight;                            
                    }
                    break;
                case ConveyorBeltDirection.Left:                    
                    switch (nextDirection)
                    {
                        case ConveyorBeltDirection.Up:
                            return ConveyorBeltDirection.LeftUp;
                        case ConveyorBeltDirection.Down:
                            return ConveyorBeltDirection.LeftDown;
                    }
                    break;
                case ConveyorBeltDirection.Right:                    
                    switch (nextDirection)
                    {
                        case ConveyorBeltDirection.Up:
                            return ConveyorBeltDirection.RightUp;
                        case ConveyorBeltDirection.Down:
                            return ConveyorBeltDirection.RightDown;
                    }
                    break;
            }

            // If we get here, there is an error on the board! return current direction and push error forward
            return direction;
        }
    }
}
