/*
 * Tests the game's camera, post-processing, image-effect, audio, video, dialogue, tween and
 * utility components, each inside a fresh scene. Each test builds objects with the SceneBuilder
 * helpers and sets private fields through name and value pairs. It then advances frames with
 * EngineLoop.Step or Run and reads back the resulting camera, material, mixer, transform or event
 * state. Small helpers wrap variable assets, reflective access to private UnityEvents and a
 * one-triangle mesh. Per-section helpers such as TextureSetter, GrassScene, Music, Ambient and
 * Dialogue share the setup within each group. Tests whose outcome depends on pausing or timed
 * fades add a TimeScaleController before anything else.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommandTerminal;
using DG.Tweening;
using Doozy.Engine.Soundy;
using Doublsb.Dialog;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;
using static Game.Tests.SceneBuilder;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance of this class for every test, so the constructor below gives each
    /// test its own empty scene and no objects carry over between tests.
    /// </summary>
    public class EffectsAudioTests
    {
        /// <summary>
        /// Runs before every test; a test that needs objects to survive a scene load, as
        /// UnscaledTime does, marks them DontDestroyOnLoad itself.
        /// </summary>
        public EffectsAudioTests() => NewScene();

        /// <summary>
        /// Wraps a value in a new IntVariable asset so a component can be handed a setting level
        /// the way it would get one from the inspector.
        /// </summary>
        static IntVariable Int(int value) { var v = Asset<IntVariable>(); v.Value = value; return v; }
        static BoolVariable Bool(bool value) { var v = Asset<BoolVariable>(); v.Value = value; return v; }
        /// <summary>
        /// Fetches a private instance event field by reflection so a test can attach listeners; if
        /// the name matches no field, GetField returns null and the GetValue call throws, which
        /// fails the test at once.
        /// </summary>
        static UnityEvent On(object target, string field) => On<UnityEvent>(target, field);
        static T On<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// Builds a single triangle in the XY plane with three vertices, used as the mesh for
        /// combining and normal-flipping tests.
        /// </summary>
        static Mesh Triangle()
        {
            var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up } };
            // Triangles are assigned after the vertices because Unity rejects triangle indices
            // that point past the current vertex count.
            mesh.triangles = new[] { 0, 1, 2 };
            return mesh;
        }

        // ---- camera render texture from the resolution scale

        static CameraRenderTextureSetter TextureSetter(RenderTexture texture, int level, bool mainMenu, int retroMode = 0)
        {
            // The camera renders into the same texture that is passed as the setter's source, so
            // resizing the source is visible through texture.width and height.
            var go = new GameObject("Camera");
            go.AddComponent<Camera>().targetTexture = texture;
            return Add<CameraRenderTextureSetter>(go, ("resolutionScaleLevel", Int(level)), ("source", texture), ("isMainMenu", mainMenu), ("retroMode", retroMode));
        }

        [Fact]
        public void RenderTexture_IsSizedFromTheResolutionScale()
        {
            // Level 12 turns 467×264 into 503×283 here, and in the next test a 1×1 texture at
            // level 12 ends with the same 283 height, so the size comes from the level and not
            // from the texture's starting size.
            var texture = new RenderTexture(467, 264, 24);
            // Create allocates the texture on the GPU before Set resizes it, so the test covers
            // resizing a texture that already exists.
            texture.Create();
            TextureSetter(texture, 12, false).Set();
            Assert.Equal((503, 283), (texture.width, texture.height));
        }

        [Fact]
        public void RenderTexture_MainMenuNarrowsAndRetroModeUsesTheSmallerStep()
        {
            // Both textures start at 1×1, so every expected size below comes from the level and
            // the mode flags alone.
            var menu = new RenderTexture(1, 1, 24);
            TextureSetter(menu, 12, true).Set();
            var retro = new RenderTexture(1, 1, 24);
            TextureSetter(retro, 12, false, retroMode: 1).Set();
            // The main-menu case keeps the 283 height of the plain level-12 case but narrows the
            // width to 332, while retro mode grows both sides to 598×336.
            Assert.Equal((332, 283), (menu.width, menu.height));
            Assert.Equal((598, 336), (retro.width, retro.height));
        }

        [Fact]
        public void Pause_RendersStraightToScreen_AndUnpauseRestoresTheCamera()
        {
            var texture = new RenderTexture(467, 264, 24);
            var setter = TextureSetter(texture, 10, false);
            var camera = setter.GetComponent<Camera>();
            // Depth mode is set before the first Step so the setter sees Depth as the camera's
            // original value and can put it back on unpause.
            camera.depthTextureMode = DepthTextureMode.Depth;
            EngineLoop.Step();

            // Pausing sends the camera straight to the screen with deferred shading, no depth
            // texture and no occlusion culling.
            setter.PauseRenderTexture();
            Assert.Null(camera.targetTexture);
            Assert.Equal(RenderingPath.DeferredShading, camera.renderingPath);
            Assert.Equal(DepthTextureMode.None, camera.depthTextureMode);
            Assert.False(camera.useOcclusionCulling);

            // Unpausing must return the exact same texture instance and every camera setting the
            // pause changed.
            setter.UnPauseRenderTexture();
            Assert.Same(texture, camera.targetTexture);
            Assert.Equal(RenderingPath.UsePlayerSettings, camera.renderingPath);
            Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
            Assert.True(camera.useOcclusionCulling);
        }

        // ---- post-processing from the settings

        static PostProcessProfile Profile(params PostProcessEffectSettings[] settings)
        {
            // Wraps the given effect settings in a new profile asset for a PostProcessVolume to
            // use.
            var profile = Asset<PostProcessProfile>();
            profile.settings.AddRange(settings);
            return profile;
        }

        [Fact]
        public void PostProcessing_TakesBrightnessAndColourCorrection()
        {
            var grading = Asset<ColorGrading>();
            var volume = Add<PostProcessVolume>(("profile", Profile(grading)));
            // The volume starts disabled so the assertion below shows that Set turns it on.
            volume.enabled = false;
            // Brightness 15 with colour level -1 is expected to give saturation -43, a gamma w of
            // 0.42 and contrast 5.
            Add<PostProcessLayerController>(("volume", volume), ("brightnessLevel", Int(15)), ("colorCorrectionLevel", Int(-1))).Set();

            Assert.True(volume.enabled);
            Assert.Equal(-43f, grading.saturation.value);
            Assert.Equal(0.42f, grading.gamma.value.w, 4);
            Assert.Equal(5f, grading.contrast.value);
        }

        [Fact]
        public void PostProcessing_TogglesEffectsInTheProfile_AndSkipsMissingOnes()
        {
            // The profile holds only grain and bloom, so Set must handle every other toggle it
            // knows about without finding a matching effect.
            var grain = Asset<Grain>();
            var bloom = Asset<Bloom>();
            var volume = Add<PostProcessVolume>(("profile", Profile(grain, bloom)));
            // Grain is switched off and glow on, and the glow flag is expected to drive the Bloom
            // effect.
            Add<PostProcessLayerController>(("volume", volume), ("isGrainEffect", Bool(false)), ("isGlow", Bool(true))).Set();
            Assert.False(grain.active);
            Assert.True(bloom.active);
        }

        /// <summary>
        /// Brightness stays at 10 in every case, so only the colour level changes saturation: -2
        /// gives -100, 0 gives -10 and 3 gives 40.
        /// </summary>
        [Theory]
        [InlineData(-2, -100f)]
        [InlineData(0, -10f)]
        [InlineData(3, 40f)]
        public void ColourCorrection_LevelsMapToSaturation(int level, float saturation)
        {
            var grading = Asset<ColorGrading>();
            var volume = Add<PostProcessVolume>(("profile", Profile(grading)));
            Add<PostProcessLayerController>(("volume", volume), ("brightnessLevel", Int(10)), ("colorCorrectionLevel", Int(level))).Set();
            Assert.Equal(saturation, grading.saturation.value);
        }

        // ---- camera image effects

        [Fact]
        public void FogFade_BlitsThroughItsMaterialWhenItHasAShader()
        {
            // The camera has no target texture here, unlike the image-effect test below.
            var camera = new GameObject("Camera").AddComponent<Camera>();
            var fade = camera.gameObject.AddComponent<FogFadeEffect>();
            // With a shader assigned the effect builds its own material from it; the last blit
            // must use that shader with fade bounds 50 and 100.
            fade.distanceFadeShader = Shader.Find("Hidden/DistanceFade");
            EngineLoop.Step();

            var material = Graphics.LastBlit.material;
            Assert.Same(fade.distanceFadeShader, material.shader);
            Assert.Equal(50f, material.GetFloat("_FadeStart"));
            Assert.Equal(100f, material.GetFloat("_FadeEnd"));
            // The effect asks the camera for a depth texture, since a distance fade needs scene
            // depth.
            Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
        }

        [Fact]
        public void ImageEffects_WithoutShaderOrMaterial_CopyTheFrameUnchanged()
        {
            var camera = new GameObject("Camera").AddComponent<Camera>();
            // With no shader on either effect, the last blit must carry no material and write into
            // the camera's target texture, so the frame passes through unchanged.
            camera.targetTexture = new RenderTexture(320, 200, 24);
            camera.gameObject.AddComponent<FogFadeEffect>();
            camera.gameObject.AddComponent<CustomSSAOEffect>();
            EngineLoop.Step();
            Assert.Null(Graphics.LastBlit.material);
            Assert.Same(camera.targetTexture, Graphics.LastBlit.dest);
        }

        /// <summary>
        /// Records whether fog was on while the camera ran its image effects; it starts true, so a
        /// false reading proves the probe ran with fog off.
        /// </summary>
        sealed class FogProbe : MonoBehaviour
        {
            public bool FogDuringRender = true;
            void OnRenderImage(RenderTexture src, RenderTexture dest) => FogDuringRender = RenderSettings.fog;
        }

        [Fact]
        public void NoFogCamera_RendersWithoutFog_AndPutsTheSceneFogBack()
        {
            // Scene fog starts on, so the test shows both that it is off during the camera's
            // render and that it is on again afterwards.
            RenderSettings.fog = true;
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.gameObject.AddComponent<NoFogOnCamera>();
            var probe = camera.gameObject.AddComponent<FogProbe>();
            EngineLoop.Step();
            Assert.False(probe.FogDuringRender);
            Assert.True(RenderSettings.fog);
        }

        // ---- underwater look

        [Fact]
        public void WaterEffect_SetsFogDistancesAndColour()
        {
            // Fog start and end go into static fields on LevelController, while the colour goes
            // straight into RenderSettings.
            var colour = new Color32(10, 60, 90, 255);
            Add<WaterEffect>(("_MinDist", 2f), ("_MaxDist", 8f), ("_Color", colour)).Set();
            Assert.Equal(2f, LevelController.FOG_START);
            Assert.Equal(8f, LevelController.FOG_END);
            Assert.Equal((Color)colour, RenderSettings.fogColor);
        }

        [Fact]
        public void UnderwaterEffect_BlitsWithTheWaveShaderAndItsCurrentIntensity()
        {
            var go = new GameObject("Camera");
            go.AddComponent<Camera>();
            // The component starts at intensity 1, and SetIntensivity raises it to 3 before the
            // first frame.
            var underwater = Add<PostRendererUnderwater>(go, ("intensity", 1f));
            underwater.SetIntensivity(3f);
            EngineLoop.Step();
            Assert.Equal("Unlit/QuakeLiquid", Graphics.LastBlit.material.shader.name);
            // The shader's "Wave Frequency" property carries the current intensity, so it reads 3
            // and not the starting 1.
            Assert.Equal(3f, Graphics.LastBlit.material.GetFloat("Wave Frequency"));
        }

        // ---- shader time

        [Fact]
        public void UnscaledTime_CountsFromTheLastSceneLoad()
        {
            // The clock is kept across the scene load so the test can see it restart its count
            // there.
            var clock = Add<UnscaledTime>();
            Object.DontDestroyOnLoad(clock.gameObject);
            // With time scale 0, scaled time stops, so any growth in the shader value must come
            // from unscaled time.
            Time.timeScale = 0f;
            EngineLoop.Run(1f);
            SceneManager.LoadScene("Level");
            EngineLoop.Run(0.5f);
            // One second passes before the load and half a second after it; a value between 0.45
            // and 0.5, not about 1.5, shows the count restarts at the load.
            Assert.InRange(Shader.GetGlobalFloat(Shader.PropertyToID("UnscaledTime")), 0.45f, 0.5f);
        }

        [Fact]
        public void ShaderTime_ReachesOnlyImageMaterialsThatDeclareIt()
        {
            // Setting _UnscaledTime on this material declares the property, which marks the image
            // as one that should receive shader time.
            var declared = new Material((Shader)null);
            declared.SetFloat("_UnscaledTime", 0f);
            var withTime = new GameObject("Glitch").AddComponent<UnityEngine.UI.Image>();
            withTime.material = declared;
            var plain = new GameObject("Plain").AddComponent<UnityEngine.UI.Image>();
            Add<PassUnscaledTimeToShader>(("rend", withTime));
            Add<PassUnscaledTimeToShader>(("rend", plain));
            Time.timeScale = 0f;
            EngineLoop.Run(1f);
            // The value written lags the current unscaled time by 1/60 s, and the tolerance is
            // four decimal places.
            Assert.Equal(Time.unscaledTime - 1f / 60f, declared.GetFloat("_UnscaledTime"), 4);
            // The plain image's material never gains the property, so the component only writes to
            // materials that already declare it.
            Assert.False(plain.material.HasProperty(Shader.PropertyToID("_UnscaledTime")));
        }

        [Fact]
        public void VhsOverlay_SendsItsSettingsAndKeepsTheJitterInRange()
        {
            var image = new GameObject("Overlay").AddComponent<UnityEngine.UI.Image>();
            // Starts at intensity 0.5 and is raised to 2 by SetIntensivity, so the _Intensity read
            // below shows the latest value.
            var overlay = Add<PostRendererImage>(("source", image), ("intensity", 0.5f));
            overlay.SetIntensivity(2f);
            EngineLoop.Run(3f);
            Assert.Equal(2f, image.material.GetFloat("_Intensity"));
            // _OffsetDistortion follows the screen width, while the two random offsets stay within
            // ±0.5 and 0 to 0.6 after three seconds of updates.
            Assert.Equal((float)Screen.width, image.material.GetFloat("_OffsetDistortion"));
            Assert.InRange(image.material.GetFloat("_OffsetPosY"), -0.5f, 0.5f);
            Assert.InRange(image.material.GetFloat("_OffsetNoiseX"), 0f, 0.6f);
        }

        // ---- water ripples

        [Fact]
        public void Ripple_SpawnsOncePerMove_ScaledByTheRadius()
        {
            // Spawned ripples become children of the manager, so childCount counts ripples.
            var manager = Add<RippleManager>(("ripplePrefab", new GameObject("Ripple")));
            var surface = new GameObject("Water");
            surface.AddComponent<BoxCollider>().isTrigger = true;
            // Mask 16 is 1 << 4, so only colliders on layer 4 make ripples.
            Add<RippleSurface>(surface, ("collisionMask", (LayerMask)16));
            // The body is on layer 4, inside the mask, and the collider sits on a child so the
            // ripple code must find the body's layer through the Rigidbody.
            var body = new GameObject("Body") { layer = 4 };
            body.AddComponent<Rigidbody>();
            var ball = new GameObject("Ball");
            ball.transform.SetParent(body.transform);
            ball.AddComponent<SphereCollider>().radius = 0.5f;

            EngineLoop.Run(0.1f);
            Assert.Equal(1, manager.transform.childCount);
            // A sphere radius of 0.5 gives a ripple scale of 1.25, which is 2.5 times the radius.
            Assert.Equal(Vector3.one * 1.25f, manager.transform.GetChild(0).localScale);

            // A move of 0.15 spawns nothing and a move to 0.25 spawns one more ripple, so the
            // spawn distance lies between the two.
            body.transform.position = new Vector3(0.15f, 0f, 0f);
            EngineLoop.Run(0.1f);
            Assert.Equal(1, manager.transform.childCount);
            body.transform.position = new Vector3(0.25f, 0f, 0f);
            EngineLoop.Run(0.1f);
            Assert.Equal(2, manager.transform.childCount);
        }

        [Fact]
        public void Ripple_IgnoresBodiesOnLayersOutsideTheMask()
        {
            var manager = Add<RippleManager>(("ripplePrefab", new GameObject("Ripple")));
            var surface = new GameObject("Water");
            surface.AddComponent<BoxCollider>().isTrigger = true;
            Add<RippleSurface>(surface, ("collisionMask", (LayerMask)16));
            // Layer 5 is outside mask 16, so this body must not spawn any ripple.
            var body = new GameObject("Body") { layer = 5 };
            body.AddComponent<Rigidbody>();
            var ball = new GameObject("Ball");
            ball.transform.SetParent(body.transform);
            ball.AddComponent<SphereCollider>();
            EngineLoop.Run(0.1f);
            Assert.Equal(0, manager.transform.childCount);
        }

        // ---- grass bending

        static (GameObject player, LevelObjectBendGrass grass, BoolVariable ended) GrassScene()
        {
            var player = new GameObject("Player");
            // The manager finds the player through a GameObjectVariable asset, and the level-ended
            // flag is returned so a test can flip it later.
            var playerVariable = Asset<GameObjectVariable>();
            playerVariable.Value = player;
            var ended = Bool(false);
            Add<GrassBendManager>(("player", playerVariable), ("levelEnded", ended));
            var grassObject = new GameObject("Grass");
            grassObject.AddComponent<MeshRenderer>();
            var grass = Add<LevelObjectBendGrass>(grassObject);
            // Grass is drawn within 10 units of the player and bends within 2 units; tests place
            // the player at 1, 5, 20 and 50 to hit each band.
            grass.visibilityRadius = 10f;
            grass.detectionRadius = 2f;
            return (player, grass, ended);
        }

        /// <summary>
        /// Reads the bend amount through the save data, since GetSaveData is the way a test can see
        /// the grass's current bend.
        /// </summary>
        static float Bend(LevelObjectBendGrass grass) => ((LevelObjectBendGrass.BendGrassSaveData)grass.GetSaveData()).bend;

        [Fact]
        public void Grass_BendsFromANearPlayer_AndHidesFromAFarOne()
        {
            var (player, grass, _) = GrassScene();
            // At 1 unit the player is inside both the detection and the visibility radius.
            player.transform.position = new Vector3(1f, 0f, 0f);
            EngineLoop.Run(0.5f);
            Assert.True(Bend(grass) > 0f);
            Assert.True(grass.GetComponent<MeshRenderer>().enabled);

            // At 20 units the player is beyond the 10-unit visibility radius, so the renderer is
            // turned off.
            player.transform.position = new Vector3(20f, 0f, 0f);
            EngineLoop.Run(0.3f);
            Assert.False(grass.GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void Grass_StraightensWhenNoTargetIsInDetectionRange_AndShowsEverywhereAtLevelEnd()
        {
            var (player, grass, ended) = GrassScene();
            player.transform.position = new Vector3(1f, 0f, 0f);
            EngineLoop.Run(0.5f);
            // At 5 units the player is still visible but outside the 2-unit detection range, so a
            // full second lets the bend return to 0.
            player.transform.position = new Vector3(5f, 0f, 0f);
            EngineLoop.Run(1f);
            Assert.Equal(0f, Bend(grass));

            player.transform.position = new Vector3(50f, 0f, 0f);
            EngineLoop.Run(0.3f);
            // With the player 50 units away the grass is hidden; raising the level-ended flag must
            // show it again whatever the distance.
            ended.Value = true;
            EngineLoop.Run(0.3f);
            Assert.True(grass.GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void BendField_SavesItsGrass_AndRestoresItBySaveID()
        {
            var (player, grass, _) = GrassScene();
            var fieldObject = new GameObject("Field");
            // The field takes its save ID from a SaveIDComponent on the same object, and 7 is the
            // ID both the save and the load must match.
            fieldObject.AddComponent<SaveIDComponent>().saveID = 7;
            var field = Add<LevelObjectBendField>(fieldObject, ("bendList", new List<LevelObjectBendGrass> { grass }));
            player.transform.position = new Vector3(1f, 0f, 0f);
            EngineLoop.Run(0.5f);
            var saved = (LevelObjectBendField.BendFieldSaveData)field.GetSaveData();
            Assert.Equal(7, saved.saveID);
            float bend = saved.bendItem[0].bend;

            // A record with ID 8 does not belong to this field, so loading it must leave the bend
            // as it was.
            var other = new LevelObjectBendField.BendFieldSaveData { saveID = 8, bendItem = new List<LevelObjectBendGrass.BendGrassSaveData> { new LevelObjectBendGrass.BendGrassSaveData() } };
            var data = new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { other } } };
            field.LoadFromString(data);
            Assert.Equal(bend, Bend(grass));
            // The same data object is reused with its ID changed to 7, so the next load applies
            // the default grass record, whose bend is 0.
            other.saveID = 7;
            field.LoadFromString(data);
            Assert.Equal(0f, Bend(grass));
        }

        // ---- runtime mesh combining

        [Fact]
        public void MeshOptimizer_Local_CombinesChildrenByMaterial()
        {
            var material = new Material(Shader.Find("Standard")) { name = "M" };
            var root = new GameObject("Props");
            var parts = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                parts[i] = new GameObject("Part" + i);
                parts[i].transform.SetParent(root.transform);
                parts[i].transform.position = new Vector3(i, 0f, 0f);
                // MeshFilter's mesh is assigned through its private m_Mesh field, so the combiner
                // reads the triangle as a shared mesh.
                EngineLoop.SetField(parts[i].AddComponent<MeshFilter>(), "m_Mesh", Triangle());
                parts[i].AddComponent<MeshRenderer>().sharedMaterial = material;
            }
            // The third part gets a collider; it is still merged into the combined mesh but must
            // stay active so its collision remains.
            parts[2].AddComponent<BoxCollider>();
            var optimizer = Add<RuntimeMeshOptimizer>(root, ("mode", RuntimeMeshOptimizer.OptimizerMode.Local), ("isEnabled", true));

            EngineLoop.Step();

            // The combined mesh appears as a child named CombinedMesh, using the one shared
            // material.
            var combined = root.transform.Find("CombinedMesh");
            Assert.Same(material, combined.GetComponent<MeshRenderer>().sharedMaterial);
            // Three parts with three vertices each give 9 vertices, so all three triangles,
            // including the one with the collider, are in the merged mesh.
            Assert.Equal(9, combined.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.False(parts[0].activeSelf);
            Assert.False(parts[1].activeSelf);
            Assert.True(parts[2].activeSelf);
        }

        // ---- render odds and ends

        [Fact]
        public void ResolutionResizer_TakesThreeQuartersOfTheLargestResolution()
        {
            // The real resolution list is saved and restored after the Step, so the resizer reads
            // the fake list during that frame and later tests see the original.
            var resolutions = Screen.resolutions;
            Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 2560, height = 1440 } };
            Add<ResolutionResizer>();
            EngineLoop.Step();
            Screen.resolutions = resolutions;
            // The largest entry is 2560×1440, and three quarters of it is 1920×1080, shown in a
            // fullscreen window.
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        }

        [Fact]
        public void InvertNormals_FlipsNormalsAndWinding()
        {
            var mesh = Triangle();
            // Recalculated normals for this winding point forward, so a flip must leave
            // Vector3.back.
            mesh.RecalculateNormals();
            var sphere = new GameObject("Sphere");
            EngineLoop.SetField(sphere.AddComponent<MeshFilter>(), "m_Mesh", mesh);
            // No loop step runs between Add and the asserts, so the flip must already be done by
            // the time Add returns.
            Add<InvertObjectNormals>(("SferaPanoramica", sphere));
            Assert.Equal(Vector3.back, mesh.normals[0]);
            Assert.Equal(new[] { 2, 1, 0 }, mesh.triangles);
        }

        // ---- sound effects

        [Fact]
        public void SoundProxy_SkipsCallsWithinTheCooldown()
        {
            // The cooldown is read through the time controller, so it is added first.
            Add<TimeScaleController>();
            // The ten-second clip is still playing at every check, so the count of controllers
            // reflects how many plays started and not how many finished.
            var clip = new AudioClip { name = "Click", length = 10f };
            var proxy = Add<SoundyProxy>(("soundToPlay", new[] { clip }), ("availableAgainTime", 0.5f));
            // Two seconds run first so the first call is not held back by a cooldown counted from
            // the start.
            EngineLoop.Run(2f);
            proxy.PlaySounds();
            // A second call 0.4 s later falls inside the 0.5 s cooldown and is skipped; 0.2 s more
            // takes it to 0.6 s, past the cooldown, so a second controller appears.
            EngineLoop.Run(0.4f);
            proxy.PlaySounds();
            Assert.Single(SoundyManager.Controllers);
            EngineLoop.Run(0.2f);
            proxy.PlaySounds();
            Assert.Equal(2, SoundyManager.Controllers.Count);
        }

        [Fact]
        public void SoundProxy_PlayOnceAndDisabledState_StopFurtherPlays()
        {
            var clip = new AudioClip { name = "Click", length = 10f };
            // PlayOnce makes the second ForcePlay do nothing, so this proxy adds exactly one
            // controller.
            var once = Add<SoundyProxy>(("soundToPlay", new[] { clip }), ("PlayOnce", true));
            once.ForcePlay();
            once.ForcePlay();
            // A cooldown of -1 can never block a play, so the disabled flag alone stops this proxy
            // from playing.
            var disabled = Add<SoundyProxy>(("soundToPlay", new[] { clip }), ("IsEnabled", false), ("availableAgainTime", -1f));
            disabled.PlaySounds();
            Assert.Single(SoundyManager.Controllers);
        }

        [Fact]
        public void SoundProxy_StopPlayingAllSounds_FadesItsLoopAfterDeactivation_OrStopsAtOnce()
        {
            Add<TimeScaleController>();
            // Starts a play and returns the source that is playing it.
            AudioSource Loop(SoundyProxy proxy) { proxy.ForcePlay(); return proxy.GetPlayingAudioSource(); }
            var run = Add<SoundyProxy>(("soundToPlay", new[] { new AudioClip { length = 10f } }), ("volume", new FloatReference(1f)), ("loop", new BoolReference(true)));
            // Instantiate copies the configured proxy, so both proxies loop the same clip at
            // volume 1.
            var idle = Object.Instantiate(run);
            var (runSource, idleSource) = (Loop(run), Loop(idle));
            Loop(idle); // a second play of a loop still leaves the first one in reach
            // The proxy is deactivated before the fade starts, and the fade must keep running
            // anyway.
            run.gameObject.SetActive(false);
            run.StopPlayingAllSounds(1);
            // A fade time of 0 stops the source at once, with no frame needed.
            idle.StopPlayingAllSounds(0);
            Assert.False(idleSource.isPlaying);
            EngineLoop.Run(0.5f);
            // Half of a one-second fade leaves the volume near 0.5, and after 1.1 s it is at 0.
            Assert.InRange(runSource.volume, 0.4f, 0.6f);
            EngineLoop.Run(0.6f);
            Assert.Equal(0f, runSource.volume);
        }

        [Fact]
        public void SoundPlayer_PlaysOnlyWithSoundEnabled()
        {
            int plays = 0;
            var enabled = Bool(false);
            var player = Add<SoundPlayer>(("soundEnabled", enabled));
            On(player, "onPlaySound").AddListener(() => plays++);
            player.PlaySound();
            enabled.Value = true;
            player.PlaySound();
            Assert.Equal(1, plays);
        }

        // ---- music

        static MusicProxy Music(AudioClip clip, int setting, float multiplier)
        {
            // Plays on awake, so adding the proxy starts its music at once through a Soundy
            // controller.
            return Add<MusicProxy>(("musicToPlay", new AudioClipReference { Value = clip }), ("musicVolumeSetting", new IntReference(setting)),
                ("musicMultiplier", multiplier), ("pitch", new FloatReference(1f)), ("PlayOnAwake", true));
        }

        [Fact]
        public void Music_PlaysAtTheSettingTimesItsMultiplier()
        {
            Music(new AudioClip { name = "Theme", length = 60f }, 7, 0.5f);
            var source = SoundyManager.Controllers.Single().AudioSource;
            Assert.Equal("Theme", source.clip.name);
            // Setting 7 read on a ten-step scale, 0.7, times multiplier 0.5 gives the expected
            // volume of 0.35.
            Assert.Equal(0.35f, source.volume, 4);
        }

        [Fact]
        public void Music_FadeOutHoldsWhileTheProxyStays_AndOutlivesTheProxy()
        {
            Add<TimeScaleController>();
            var kept = Music(new AudioClip { name = "Theme", length = 60f }, 10, 1f);
            var gone = Music(new AudioClip { name = "Theme", length = 60f }, 10, 1f);
            // The sources are captured before either proxy is stopped or destroyed, so the check
            // still reaches the destroyed proxy's source.
            var sources = SoundyManager.Controllers.Select(c => c.AudioSource).ToArray();
            kept.StopPlayingAllSounds(0.5f);
            gone.StopPlayingAllSounds(0.5f);
            // The second proxy is destroyed right after its fade starts, so the fade must run
            // without it.
            Object.Destroy(gone.gameObject);
            EngineLoop.Run(1f);
            // After one second both sources sit at volume 0 but are still playing, so a finished
            // fade lowers volume without stopping playback.
            Assert.All(sources, s => Assert.Equal((0f, true), (s.volume, s.isPlaying)));
        }

        [Fact]
        public void AmbientMusic_StartsOnStartAndStopsOnDestroy()
        {
            var log = new List<string>();
            var player = Add<AmbientMusicPlayer>();
            // The event log shows order: the play event must come from Start on the first step and
            // the stop event from the destroy.
            On(player, "onPlayMusic").AddListener(() => log.Add("play"));
            On(player, "onStopMusic").AddListener(() => log.Add("stop"));
            EngineLoop.Step();
            Object.Destroy(player.gameObject);
            EngineLoop.Step();
            Assert.Equal(new[] { "play", "stop" }, log);
        }

        // ---- volume levels to the mixer

        static AudioMixerGroup Group(AudioMixer mixer)
        {
            // The group's private m_AudioMixer field is set so the group reports this mixer and
            // the setter writes its values there.
            var group = new AudioMixerGroup();
            EngineLoop.SetField(group, "m_AudioMixer", mixer);
            return group;
        }

        /// <summary>
        /// Reads an exposed mixer parameter; if GetFloat finds nothing, value stays at 0.
        /// </summary>
        static float Db(AudioMixer mixer, string name) { mixer.GetFloat(name, out var value); return value; }

        [Fact]
        public void Volumes_AreWrittenToTheMixerInDecibels()
        {
            var mixer = new AudioMixer();
            // Game, UI and voice levels 15, 6 and 4 are expected to give 4.5, -12.56 and -31.5 dB,
            // with all three groups on one mixer.
            Add<SoundVolumeSetter>(("MainVolumeSettingLevel", Int(15)), ("UIVolumeSettingLevel", Int(6)), ("VoiceVolumeSettingLevel", Int(4)),
                ("mixerGameGroup", Group(mixer)), ("mixerUIGroup", Group(mixer)), ("mixerVoiceGroup", Group(mixer))).Set();
            Assert.Equal(4.5f, Db(mixer, "soundGameVolume"), 4);
            Assert.Equal(-12.56f, Db(mixer, "soundUIVolume"), 4);
            Assert.Equal(-31.5f, Db(mixer, "soundVoiceVolume"), 4);
        }

        [Fact]
        public void Volumes_NeutralAndSilentLevels()
        {
            var mixer = new AudioMixer();
            // The UI group gets its own mixer, so the UI value is only found if the setter writes
            // through the UI group.
            var ui = new AudioMixer();
            Add<SoundVolumeSetter>(("MainVolumeSettingLevel", Int(0)), ("UIVolumeSettingLevel", Int(12)), ("VoiceVolumeSettingLevel", Int(10)),
                ("mixerGameGroup", Group(mixer)), ("mixerUIGroup", Group(ui)), ("mixerVoiceGroup", Group(mixer))).Set();
            // Level 0 maps to -100 dB, the silent value, while UI 12 and voice 10 give -1.76 and
            // -20.7 dB.
            Assert.Equal(-100f, Db(mixer, "soundGameVolume"));
            Assert.Equal(-1.76f, Db(ui, "soundUIVolume"), 4);
            Assert.Equal(-20.7f, Db(mixer, "soundVoiceVolume"), 4);
        }

        // ---- mute all but one mixer group

        [Fact]
        public void GroupMuter_RestoresEachSourcesOwnMuteState()
        {
            // Only the target source is routed to the voice group; the other two have no output
            // group and count as outside it.
            var voice = Group(new AudioMixer());
            var target = new GameObject("Voice").AddComponent<AudioSource>();
            target.outputAudioMixerGroup = voice;
            var music = new GameObject("Music").AddComponent<AudioSource>();
            // This source is muted before the muter runs, and it must stay muted after
            // UnmuteGroup.
            var alreadyMuted = new GameObject("Muted").AddComponent<AudioSource>();
            alreadyMuted.mute = true;
            var muter = Add<AudioGroupMuter>(("targetGroup", voice));

            muter.MuteGroup();
            Assert.True(music.mute);
            // The second MuteGroup call happens while everything is already muted; if it recorded
            // that state, UnmuteGroup would leave the music muted.
            muter.MuteGroup();
            muter.UnmuteGroup();

            Assert.False(music.mute);
            Assert.True(alreadyMuted.mute);
            Assert.False(target.mute);
        }

        // ---- ambient sound indoors

        static AudioSource Ambient(GameObject player)
        {
            // Adds the time controller the fade depends on and a player at the origin, which the
            // roof tests place a collider above.
            Add<TimeScaleController>();
            var playerVariable = Asset<GameObjectVariable>();
            playerVariable.Value = player;
            var source = new GameObject("Ambient").AddComponent<AudioSource>();
            // The mask 1 << 8 makes only layer 8 count as a roof; the volume fades over 0.5 s
            // between 0.2 indoors and 1 outdoors.
            Add<LevelObjectAmbient>(("source", source), ("playerTarget", playerVariable), ("MuteValue", 0.2f), ("UnMuteValue", 1f),
                ("volumeTime", 0.5f), ("_layer", (LayerMask)(1 << 8)));
            return source;
        }

        [Fact]
        public void Ambient_FadesToTheMuteValueUnderARoof()
        {
            // The roof sits 5 units above the player on layer 8, inside the mask, and one second
            // is twice the fade time.
            var roof = new GameObject("Roof") { layer = 8 };
            roof.transform.position = new Vector3(0f, 5f, 0f);
            roof.AddComponent<BoxCollider>();
            var source = Ambient(new GameObject("Player"));
            EngineLoop.Run(1f);
            Assert.Equal(0.2f, source.volume, 3);
        }

        [Fact]
        public void Ambient_IsFullOutdoors_AndIgnoresCeilingsOnOtherLayers()
        {
            // Same roof on layer 9, outside the mask, so the player counts as outdoors and the
            // volume stays at 1.
            var roof = new GameObject("Roof") { layer = 9 };
            roof.transform.position = new Vector3(0f, 5f, 0f);
            roof.AddComponent<BoxCollider>();
            var source = Ambient(new GameObject("Player"));
            EngineLoop.Run(1f);
            Assert.Equal(1f, source.volume, 3);
        }

        // ---- video players

        [Fact]
        public void Video_StopsWhilePaused_AndPlaysAgainAfter()
        {
            var go = new GameObject("Screen");
            var player = go.AddComponent<VideoPlayer>();
            player.clip = new VideoClip();
            Add<VideoClipController>(go);
            // The first step starts playback while the game runs at normal speed.
            EngineLoop.Step();
            Assert.True(player.isPlaying);

            // Time scale 0 counts as paused here; after 0.55 s the player has stopped, and after
            // 0.55 s more at scale 1 it is playing again.
            Time.timeScale = 0f;
            EngineLoop.Run(0.55f);
            Assert.False(player.isPlaying);
            Time.timeScale = 1f;
            EngineLoop.Run(0.55f);
            Assert.True(player.isPlaying);
        }

        [Fact]
        public void VhsTape_SetShowsTheChosenTape_AndKeepsTheCurrentOneForNull()
        {
            // Builds a tape asset with its own render texture and clip so the two tapes can be
            // told apart by reference.
            VHS_Info Tape() { var t = Asset<VHS_Info>(); t.texture = new RenderTexture(320, 240, 0); t.clip = new VideoClip(); return t; }
            var (first, second) = (Tape(), Tape());
            var chosen = Asset<VHS_InfoVariable>();
            var image = new GameObject("Tape").AddComponent<UnityEngine.UI.RawImage>();
            var player = image.gameObject.AddComponent<VideoPlayer>();
            var setter = Add<VHS_VideoTextureSetter>(("_vhsInfo", first), ("_rawImage", image), ("_videoPlayer", player), ("VHS_InfoVariable", chosen));
            // On the first step the setter shows its starting tape's texture before any Set call.
            EngineLoop.Step();
            Assert.Same(first.texture, image.texture);
            // The chosen variable is still empty here, so Set keeps the current tape and loads its
            // clip.
            setter.Set();
            Assert.Same(first.clip, player.clip);
            chosen.Value = second;
            // Once a tape is chosen, Set sends its texture to both the image and the video player
            // and loads its clip.
            setter.Set();
            Assert.Same(second.texture, image.texture);
            Assert.Same(second.texture, player.targetTexture);
            Assert.Same(second.clip, player.clip);
        }

        [Fact]
        public void VhsTimer_ShowsTheTapeCount_OrRewindsItsOwnClockToZero()
        {
            Add<TimeScaleController>();
            var count = new GameObject("Count").AddComponent<UnityEngine.UI.Text>();
            // The count reads 3661 seconds from an IntVariable; 3661 is 1 h 1 min 1 s, shown as
            // 01:01:01.
            Add<VHS_TimerText>(("vhsTimer", count), ("timer", Int(3661)));
            var clock = new GameObject("Clock").AddComponent<UnityEngine.UI.Text>();
            var rewind = Add<VHS_TimerText>(("vhsTimer", clock), ("timeNow", 1f), ("isRewind", true), ("speed", 10f));
            // The timer field is cleared so this instance runs its own clock from timeNow instead
            // of reading a variable.
            EngineLoop.SetField(rewind, "timer", null);
            EngineLoop.Run(1f);
            Assert.Equal("TCR: 01:01:01\t CAM1", count.text);
            // Rewinding at speed 10 from 1 s for one second must stop at 00:00:00 instead of going
            // negative.
            Assert.Equal("TCR: 00:00:00\t CAM1", clock.text);
        }

        // ---- voiced dialogue

        static (DialogManager manager, DialogueObject trigger, List<string> triggered) Dialogue(params string[] lines)
        {
            // Layer 9 is named ThirdPerson, and the trigger only reacts to colliders on that
            // layer.
            LayerMask.SetLayerName(9, "ThirdPerson");
            var manager = Add<DialogManager>();
            var variable = Asset<DialogManagerVariable>();
            // The manager reaches the trigger through a DialogManagerVariable that the setter
            // fills, not through a direct reference.
            Add<DialogManagerVariableSetter>(manager.gameObject, ("_dialogManagerVariable", variable), ("_dialogManager", manager));
            var info = Asset<DialogueInfo>();
            info._Character = DialogueInfo.DialogueCharacter.Asia;
            info._Datas = lines.Select(l => new DialogueInfo.DialogueData { _Line = l }).ToList();
            var zone = new GameObject("Zone");
            zone.AddComponent<BoxCollider>().isTrigger = true;
            // The trigger zone waits 1 s after entry before opening the dialogue, and the trigger
            // event is recorded separately from what the manager shows.
            var trigger = Add<DialogueObject>(zone, ("_dialogManagerVariable", variable), ("_dialogueInfo", info), ("delay", 1f));
            var triggered = new List<string>();
            On(trigger, "_OnDialogueTrigger").AddListener(() => triggered.Add("trigger"));
            return (manager, trigger, triggered);
        }

        static GameObject Walker(int layer)
        {
            // A Rigidbody and capsule make the walker register trigger contacts with the zone.
            var walker = new GameObject("Player") { layer = layer };
            walker.AddComponent<Rigidbody>();
            walker.AddComponent<CapsuleCollider>();
            return walker;
        }

        [Fact]
        public void Dialogue_PlayerEnters_LinesShowAfterTheDelay()
        {
            var (manager, _, triggered) = Dialogue("A", "B");
            Walker(9);
            EngineLoop.Step();
            // The trigger event fires on the first step, while nothing is shown until the
            // one-second delay passes.
            Assert.Equal(new[] { "trigger" }, triggered);
            Assert.Empty(manager.Shown);

            EngineLoop.Run(1.1f);
            // The character enum value is passed on as its name.
            Assert.Equal("Asia", manager.Shown[0].Character);
            EngineLoop.Run(5f);
            Assert.Equal(2, manager.Shown.Count);
            // Each line is passed to the manager with the prefix "Story/", so the last printed
            // text for line B is "Story/B".
            Assert.Equal("Story/B", manager.Printed);
        }

        [Fact]
        public void Dialogue_FirstLineWaitsAndKeepsItsSpeed_LaterLinesStartFast()
        {
            var (manager, _, _) = Dialogue("A", "B");
            Walker(9);
            EngineLoop.Run(7f);
            var (first, second) = (manager.Shown[0], manager.Shown[1]);
            // Start delay and print speed are 0.05 for the first line; the second line starts
            // after 0.1 at the same print speed.
            Assert.Equal((0.05f, 0.05f), (first.StartDelay, first.PrintSpeed));
            Assert.Equal((0.1f, 0.05f), (second.StartDelay, second.PrintSpeed));
            // Only the first line begins with a 0.5 wait; each line ends with a wait of 1.
            Assert.Equal(new[] { "wait:0.5", "print:Story/A", "wait:1" }, first.Commands.Select(c => c.Command + ":" + c.Context));
            Assert.Equal(new[] { "print:Story/B", "wait:1" }, second.Commands.Select(c => c.Command + ":" + c.Context));
        }

        [Fact]
        public void Dialogue_OtherLayersAndEmptyLines_ShowNothing()
        {
            // Both lines are empty, so the trigger fires but no line is shown.
            var (manager, _, triggered) = Dialogue("", "");
            // A walker on layer 0 is outside the trigger's layer, so the trigger event stays empty
            // until the layer-9 walker arrives.
            Walker(0);
            EngineLoop.Run(0.5f);
            Assert.Empty(triggered);
            Walker(9);
            EngineLoop.Run(2f);
            Assert.Single(triggered);
            Assert.Empty(manager.Shown);
        }

        [Fact]
        public void Dialogue_DestroyedTriggerBeforeTheDelay_OpensNothing()
        {
            var (manager, trigger, _) = Dialogue("A");
            Walker(9);
            EngineLoop.Step();
            // The trigger is destroyed inside its one-second delay, and the delayed open must then
            // show nothing.
            Object.Destroy(trigger.gameObject);
            EngineLoop.Run(2f);
            Assert.Empty(manager.Shown);
        }

        [Fact]
        public void TestMessage_ShowsItsFourLinesInOrder()
        {
            var manager = Add<DialogManager>();
            // Trigger starts the message; 30 seconds leaves time for all four lines to finish.
            Add<TestMessage>(("DialogManager", manager)).Trigger();
            EngineLoop.Run(30f);
            Assert.Equal(4, manager.Shown.Count);
            Assert.Equal("Secure DR. WYSK and intercept him swiftly.", manager.Printed);
        }

        // ---- command terminal types

        [RegisterCommand("god")]
        static void God(CommandArg[] args) { }

        /// <summary>
        /// The God method above is only there to carry a RegisterCommand attribute with just a
        /// name, so its defaults can be read.
        /// </summary>
        [Fact]
        public void RegisterCommand_NamesTheCommand_WithNoArgumentLimit()
        {
            // The attribute is read from the private static method by reflection; Single fails the
            // test if there is not exactly one.
            var attribute = (RegisterCommandAttribute)typeof(EffectsAudioTests).GetMethod(nameof(God), BindingFlags.NonPublic | BindingFlags.Static)
                .GetCustomAttributes(typeof(RegisterCommandAttribute), false).Single();
            Assert.Equal("god", attribute.Name);
            // With no explicit limits, the maximum count of -1 means no cap and the minimum is 0.
            Assert.Equal(-1, attribute.MaxArgCount);
            Assert.Equal(0, attribute.MinArgCount);
        }

        // ---- tween group playback

        static DOTweenAnimation Move(GameObject target, float z) => Add<DOTweenAnimation>(target, ("endValueV3", new Vector3(0f, 0f, z)));

        /// <summary>
        /// Move adds a tween that moves its object to the given z; here a move and a scale tween
        /// share one object, and the manager plays every tween on it.
        /// </summary>
        [Fact]
        public void TweenGroup_PlaysEveryTweenWithTheGivenDuration()
        {
            var target = new GameObject("Door");
            var move = Move(target, 10f);
            var grow = Add<DOTweenAnimation>(target, ("animationType", DOTweenAnimation.AnimationType.Scale), ("endValueV3", Vector3.one * 3f));
            var manager = Add<DotweenAnimationManager>(("animationToPlay", target));
            // PlayAnimation with a duration overrides the duration of every tween before playing.
            manager.PlayAnimation(2f);
            Assert.Equal((2f, 2f), (move.duration, grow.duration));
            EngineLoop.Run(1f);
            // One second into a two-second tween both are partway, so the group is not yet
            // complete.
            Assert.InRange(target.transform.position.z, 3f, 9.9f);
            Assert.InRange(target.transform.localScale.x, 1.6f, 2.9f);
            Assert.False(manager.IsCompleted());
        }

        [Fact]
        public void TweenGroup_KillsListedAnimationsFirst_AndDoesNothingWhenDisabled()
        {
            var old = Move(new GameObject("Old"), 10f);
            // The old tween is built and played for one step so it has moved a little before it is
            // killed.
            old.CreateTween();
            old.Tween.Play();
            EngineLoop.Step();
            var stoppedAt = old.transform.position;
            var target = Move(new GameObject("New"), 10f);
            var manager = Add<DotweenAnimationManager>(("animationToPlay", target.gameObject), ("animationsToBeKilledBefore", new[] { old.gameObject }));
            // While disabled, PlayAnimation must not even build the target's tween, so Tween stays
            // null.
            manager.SetEnableState(false);
            manager.PlayAnimation();
            Assert.Null(target.Tween);
            manager.SetEnableState(true);
            manager.PlayAnimation();
            EngineLoop.Run(0.5f);
            // The killed tween stays where the step left it, while the newly played one has moved
            // forward.
            Assert.Equal(stoppedAt, old.transform.position);
            Assert.True(target.transform.position.z > 0f);
        }

        [Fact]
        public void DurationSetter_SetsTheGroupDurationBeforeTweensAreBuilt()
        {
            var target = new GameObject("Door");
            Move(target, 10f);
            var manager = Add<DotweenAnimationManager>(("animationToPlay", target));
            // The duration setter sits on the manager's object and must apply 0.5 s before the
            // tweens are built, so 0.6 s is enough to finish.
            Add<AnimationDurationSetter>(manager.gameObject, ("target", target), ("duration", 0.5f));
            manager.PlayAnimation();
            EngineLoop.Run(0.6f);
            Assert.True(manager.IsCompleted());
            Assert.Equal(10f, target.transform.position.z);
        }

        // ---- recoil

        [Fact]
        public void Recoil_GrowsWithTheCrosshairSpread()
        {
            var animation = new GameObject("Gun").AddComponent<DOTweenAnimation>();
            // The tween's end value starts at -2 on x before any recoil.
            animation.endValueV3 = new Vector3(-2f, 0f, 0f);
            int recoils = 0;
            var recoil = Add<RecoilController>(("_animation", animation), ("CrosshairShootValue", Int(5)));
            On(recoil, "onRecoil").AddListener(() => recoils++);
            // Recoil(1) sets x to 3 and Recoil(2) to 6, twice the first value for twice the
            // argument; the event fires once per call.
            recoil.Recoil(1f);
            Assert.Equal(new Vector3(3f, 0f, 0f), animation.endValueV3);
            recoil.Recoil(2f);
            Assert.Equal(new Vector3(6f, 0f, 0f), animation.endValueV3);
            Assert.Equal(2, recoils);
        }

        // ---- level-scripting utilities

        [Fact]
        public void DelayedAction_RunsAfterItsDelay()
        {
            int runs = 0;
            var action = Add<DelayedAction>();
            On(action, "m_OnAction").AddListener(() => runs++);
            // Runs the action after 2 s; nothing fires at 1.9 s and it has fired once by 2.1 s.
            action.Execute(2f);
            EngineLoop.Run(1.9f);
            Assert.Equal(0, runs);
            EngineLoop.Run(0.2f);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void DestroyGameObject_HidesSkinnedMeshesOrDestroys_UnlessTheConditionHolds()
        {
            // With hideAsADestroy set on an object holding a SkinnedMeshRenderer, the call turns
            // the renderer off and keeps the object.
            var hidden = Add<DestroyGameObject>(("hideAsADestroy", true));
            var skin = hidden.gameObject.AddComponent<SkinnedMeshRenderer>();
            // A condition that is true blocks the destroy, and a false one lets it happen.
            var kept = Add<DestroyGameObject>(("_conditiontalToChecke", Bool(true)));
            var destroyed = Add<DestroyGameObject>(("_conditiontalToChecke", Bool(false)));
            hidden.DestroyThisGameObject();
            kept.DestroyThisGameObject();
            destroyed.DestroyThisGameObject();
            // Unity finishes Destroy at the end of the frame, so a step runs before the null
            // checks.
            EngineLoop.Step();
            Assert.False(skin.enabled);
            Assert.True(hidden != null && kept != null);
            // Unity's overloaded equality makes a destroyed component compare equal to null.
            Assert.True(destroyed == null);
        }

        [Fact]
        public void DistanceEnabler_ReportsFarPlayers_OrNearOnesInclusivelyWhenInverted()
        {
            var player = Asset<GameObjectVariable>();
            player.Value = new GameObject("Player");
            player.Value.transform.position = new Vector3(5f, 0f, 0f);
            var reports = new List<bool>();
            // Both enablers watch the same player 5 units away; the plain one reports false and
            // the inverted one true, and the test expects them in the order they were added.
            On<UnityEvent<bool>>(Add<DistanceEnabler>(("player", player)), "onActivate").AddListener(reports.Add);
            On<UnityEvent<bool>>(Add<DistanceEnabler>(("player", player), ("isInverted", true)), "onActivate").AddListener(reports.Add);
            EngineLoop.Step();
            Assert.Equal(new[] { false, true }, reports);
        }

        [Fact]
        public void DestroyMe_CountsGameTime_SoAPauseHoldsIt()
        {
            Add<TimeScaleController>();
            // The timer is one second, counted in game time through the time controller.
            var doomed = Add<destroyMe>(("deathtimer", 1f));
            EngineLoop.Step();
            // Two seconds of pause must not use up the timer, and 1.1 s of running time afterwards
            // must.
            TimeScaleController.IsGamePaused = true;
            EngineLoop.Run(2f);
            Assert.True(doomed != null);
            TimeScaleController.IsGamePaused = false;
            EngineLoop.Run(1.1f);
            Assert.True(doomed == null);
        }

        // ---- code utilities

        [Fact]
        public void ScreenPos_APointStraightAheadSitsAtTheCanvasCentre_AndOneToTheRightBeyondIt()
        {
            var canvasObject = new GameObject("Canvas");
            // The canvas is 1920×1080, so its centre is the zero point that ToScreenPos returns
            // for a point on the camera's line of sight.
            canvasObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            var canvas = canvasObject.AddComponent<Canvas>();
            // A new camera sits at the origin looking along +z, so (0, 0, 10) lies straight ahead
            // and (3, 0, 10) lies to its right.
            var camera = new GameObject("Camera").AddComponent<Camera>();
            var ahead = new GameObject("Ahead").transform;
            ahead.position = new Vector3(0f, 0f, 10f);
            Assert.Equal(Vector2.zero, ahead.ToScreenPos(canvas, camera));
            ahead.position = new Vector3(3f, 0f, 10f);
            Assert.True(ahead.ToScreenPos(canvas, camera).x > 0f);
        }

        [Fact]
        public void RomanNumbers()
        {
            // 1994 breaks down as M for 1000, CM for 900, XC for 90 and IV for 4.
            Assert.Equal("MCMXCIV", NumberConversionHelper.ToRomanNumber(1994));
        }
    }
}
