/*
 * Starts a game in CrabState and checks the content it loads and draws. One test checks that the
 * shader exposes a technique and its named parameters, and that the sound bank's cues play and
 * take variables. Another checks that collecting effect wrappers leaves the shared shader
 * undisposed, and a third checks that a box renders as its texture colour times the ambient light.
 * Work that touches graphics or audio objects goes through GameThread.Run, so it runs in one
 * Update on the game's thread.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace ObsaRa.Tests
{
    public class ContentTests
    {
        [Fact]
        public void Shader0HasEveryParameterAndEachCuePlaysWithEveryVariable()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) => xGameThread.Run(xDriver, () =>
            {
                Game1 xGame = xDriver.m_xGame;
                Effect xShader0 = xGame.Content.Load<Effect>("Shader0");
                Assert.NotNull(xShader0.Techniques["TransformAndTexture"]);
                foreach (string sParameter in new[] { "World", "View", "Projection", "UserTexture", "NormalMap", "TimeElapsed", "Modifier0", "Modifier1", "Modifier2", "Modifier3", "AmbientLightDirection", "AmbientLightDiffuseColor", "iFlags", "CameraPosition", "iNumberOfPointLights", "avPointLightsPosition", "avPointLightsColor" })
                {
                    // The parameter indexer gives null for a name the effect lacks, and the name
                    // is the assertion's message, so a failure names the missing parameter.
                    Assert.True(xShader0.Parameters[sParameter] != null, sParameter);
                }
                foreach (string sCue in new[] { "BilLjudet", "SuspensionLeft", "SuspensionRight", "Titel1", "Crouch", "GasaTill", "Jump", "OK3", "back", "brake", "val2L", "val2R" })
                {
                    Cue xCue = xGame.m_xSoundBank.GetCue(sCue);
                    // Each cue is started before its variables are set and stopped at once, so no
                    // sound carries into the next cue; the test passes as long as no call throws.
                    xCue.Play();
                    foreach (string sVariable in new[] { "EnginePitch", "SuspLeftForce", "SuspLeftPitch", "SuspRightForce", "SuspRightPitch" })
                    {
                        xCue.SetVariable(sVariable, 0.5f);
                    }
                    xCue.Stop(AudioStopOptions.Immediate);
                }
            }));
        }

        [Fact]
        public void ACollectedEffectWrapperLeavesShader0Whole()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) =>
            {
                // Two wrappers left to be collected: one that ran Init and one that never did.
                xGameThread.Run(xDriver, () => new ElviliaEffect[] { new ElviliaEffect(), new ElviliaEffect() }[0].Init(xDriver.m_xGame));
                // Run has finished its frame, so both wrappers are unreachable.
                // WaitForPendingFinalizers lets their finalizers run before the check, and
                // Content.Load hands back the cached Effect, so a finalizer that disposed it would
                // show here.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Assert.False(xDriver.m_xGame.Content.Load<Effect>("Shader0").IsDisposed);
            });
        }

        [Fact]
        public void APhysicalEntityShowsItsTextureColourThroughShader0()
        {
            GameThread.Play("CrabState", (xDriver, xGameThread) =>
            {
                Game1 xGame = xDriver.m_xGame;
                // The lambda captures this local, so the value assigned on the game thread is read
                // here once Run returns.
                Color xTexel = Color.Transparent;
                xGameThread.Run(xDriver, () =>
                {
                    // A static box with a half side of 2 at the origin covers the screen centre,
                    // (640, 360), which is sampled below.
                    GameThread.Box(xGame, Vector2.Zero, 2, 0, "Ground");
                    xTexel = GameThread.Texel(xGame, "Ground");
                });
                xDriver.Screenshot();
                // Lit by the ambient light only.
                Vector4 vLight = xGame.m_xRenderManager.m_xBasicEffect.AmbientLight.DiffuseColor;
                // Each channel is texel times light, capped at 1, then scaled to 0..255: for
                // example, 0.8 × 0.5 = 0.4 gives 102, while 0.8 × 1.5 = 1.2 is capped to 1 and
                // gives 255.
                Vector3 vExpected = Vector3.Min(xTexel.ToVector3() * new Vector3(vLight.X, vLight.Y, vLight.Z), Vector3.One) * 255;
                Color xPixel = xDriver.Pixel(640, 360);
                // A tolerance of 2 per channel absorbs rounding between the float product and the
                // 8-bit pixel.
                Assert.True(Math.Abs(xPixel.R - vExpected.X) <= 2 && Math.Abs(xPixel.G - vExpected.Y) <= 2 && Math.Abs(xPixel.B - vExpected.Z) <= 2, xPixel + " for " + xTexel);
            });
        }
    }
}
