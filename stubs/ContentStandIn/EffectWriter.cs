// Stands in for MonoGame's effect compiler (mgfxc, which needs Wine and DirectX's compiler):
// packs hand-written GLSL into MGFX (format 10, OpenGL profile) inside XNB files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentStandIn
{
    public static class EffectWriter
    {
        // EffectParameterClass and EffectParameterType values.
        const byte SCALAR = 0, VECTOR = 1, MATRIX = 2, OBJECT = 3;
        const byte INT32 = 2, SINGLE = 3, TEXTURE2D = 7;

        // Constant buffers: 0 feeds the vertex shader, 1 the pixel shader, -1 none.
        const int VS = 0, PS = 1, NONE = -1;

        // Shared by both effects. Matrices arrive transposed (one column per vec4), so the
        // row-vector maths of HLSL becomes v * M here. The last three lines are mgfxc's own
        // fixup: flip Y for render targets, half-pixel offset, depth from [0,w] to [-w,w].
        const string VertexShader = @"
uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
varying vec4 vTexCoord0;
varying vec4 vWorldPosition;

void main()
{
    mat4 mWorld = mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);
    mat4 mView = mat4(vs_uniforms_vec4[4], vs_uniforms_vec4[5], vs_uniforms_vec4[6], vs_uniforms_vec4[7]);
    mat4 mProjection = mat4(vs_uniforms_vec4[8], vs_uniforms_vec4[9], vs_uniforms_vec4[10], vs_uniforms_vec4[11]);
    vWorldPosition = vs_v0 * mWorld;
    vTexCoord0 = vs_v2;
    gl_Position = vWorldPosition * mView * mProjection;

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";

        // Texture times (ambient colour plus each point light's colour with linear falloff).
        // ps_uniforms_vec4: 0 ambient colour, 1.x light count, 2-9 position+radius, 10-17 colour.
        const string Shader0Pixel = @"
uniform vec4 ps_uniforms_vec4[26];
uniform sampler2D ps_s0;
uniform sampler2D ps_s1;
varying vec4 vTexCoord0;
varying vec4 vWorldPosition;

void main()
{
    vec4 vTexel = texture2D(ps_s0, vTexCoord0.xy);
    vec3 vLight = ps_uniforms_vec4[0].rgb;
    for (int i = 0; i < 8; i++)
    {
        if (float(i) >= ps_uniforms_vec4[1].x)
        {
            break;
        }
        vec4 vLightPosition = ps_uniforms_vec4[2 + i];
        float fDistance = distance(vWorldPosition.xyz, vLightPosition.xyz);
        vLight += ps_uniforms_vec4[10 + i].rgb * max(1.0 - fDistance / max(vLightPosition.w, 0.0001), 0.0);
    }
    gl_FragColor = vec4(vTexel.rgb * vLight, vTexel.a);
}
";

        const string BasicPixel = @"
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy);
}
";

        // One parameter: iElements > 0 makes an array; iRegister is its first vec4 in iBuffer.
        struct Param
        {
            public string sName;
            public byte bClass, bType, bRows, bColumns;
            public int iElements, iBuffer, iRegister;

            public Param(string sName, byte bClass, byte bType, byte bRows, byte bColumns, int iElements, int iBuffer, int iRegister)
            {
                this.sName = sName;
                this.bClass = bClass;
                this.bType = bType;
                this.bRows = bRows;
                this.bColumns = bColumns;
                this.iElements = iElements;
                this.iBuffer = iBuffer;
                this.iRegister = iRegister;
            }
        }

        static Param Matrix(string sName, int iRegister) => new Param(sName, MATRIX, SINGLE, 4, 4, 0, VS, iRegister);
        static Param Texture(string sName) => new Param(sName, OBJECT, TEXTURE2D, 0, 0, 0, NONE, 0);
        static Param Float(string sName, int iRegister) => new Param(sName, SCALAR, SINGLE, 1, 1, 0, PS, iRegister);
        static Param Int(string sName, int iRegister) => new Param(sName, SCALAR, INT32, 1, 1, 0, PS, iRegister);
        static Param Vector(string sName, byte bColumns, int iElements, int iRegister) => new Param(sName, VECTOR, SINGLE, 1, bColumns, iElements, PS, iRegister);

        public static void WriteAll(string sOutputDir)
        {
            Param[] axShader0 =
            {
                Matrix("World", 0),
                Matrix("View", 4),
                Matrix("Projection", 8),
                Texture("UserTexture"),
                Texture("NormalMap"),
                Vector("AmbientLightDiffuseColor", 4, 0, 0),
                Int("iNumberOfPointLights", 1),
                Vector("avPointLightsPosition", 4, 8, 2),
                Vector("avPointLightsColor", 4, 8, 10),
                // Not used by the GLSL yet, but uploaded so it could be.
                Float("TimeElapsed", 18),
                Float("Modifier0", 19),
                Float("Modifier1", 20),
                Float("Modifier2", 21),
                Float("Modifier3", 22),
                Vector("AmbientLightDirection", 3, 0, 23),
                Vector("CameraPosition", 3, 0, 24),
                Int("iFlags", 25),
            };
            WriteEffect(Path.Combine(sOutputDir, "Shader0.xnb"), "TransformAndTexture", axShader0, Shader0Pixel,
                new[] { ("ps_s0", "UserTexture"), ("ps_s1", "NormalMap") });

            Param[] axBasic =
            {
                Matrix("World", 0),
                Matrix("View", 4),
                Matrix("Projection", 8),
                Texture("UserTexture"),
            };
            WriteEffect(Path.Combine(sOutputDir, "VeryBasicEffect.xnb"), "VeryBasic", axBasic, BasicPixel,
                new[] { ("ps_s0", "UserTexture") });
        }

        // Samplers pair a GLSL sampler name with its texture parameter; texture slot = list position.
        static void WriteEffect(string sPath, string sTechnique, Param[] axParams, string sPixelShader, (string sSampler, string sTexture)[] axSamplers)
        {
            MemoryStream xBody = new MemoryStream();
            BinaryWriter w = new BinaryWriter(xBody);

            // Constant buffers, named as the GLSL uniform arrays they fill; the pixel one only if used.
            bool bPixelBuffer = Array.Exists(axParams, p => p.iBuffer == PS);
            string[] asBuffers = bPixelBuffer ? new[] { "vs_uniforms_vec4", "ps_uniforms_vec4" } : new[] { "vs_uniforms_vec4" };
            w.Write(asBuffers.Length);
            for (int b = 0; b < asBuffers.Length; b++)
            {
                List<int> aiMembers = new List<int>();
                int iRegisters = 0;
                for (int i = 0; i < axParams.Length; i++)
                {
                    if (axParams[i].iBuffer == b)
                    {
                        aiMembers.Add(i);
                        int iSize = axParams[i].bClass == MATRIX ? axParams[i].bColumns : Math.Max(axParams[i].iElements, 1);
                        iRegisters = Math.Max(iRegisters, axParams[i].iRegister + iSize);
                    }
                }
                w.Write(asBuffers[b]);
                w.Write((short)(iRegisters * 16));
                w.Write(aiMembers.Count);
                foreach (int i in aiMembers)
                {
                    w.Write(i);
                    w.Write((ushort)(axParams[i].iRegister * 16));
                }
            }

            // Shaders: 0 vertex, 1 pixel.
            w.Write(2);
            WriteShader(w, true, VertexShader, new byte[] { VS }, axParams, new (string, string)[0]);
            WriteShader(w, false, sPixelShader, bPixelBuffer ? new byte[] { PS } : new byte[0], axParams, axSamplers);

            w.Write(axParams.Length);
            foreach (Param xParam in axParams)
            {
                WriteParam(w, xParam.sName, xParam);
            }

            // One technique with one pass; no annotations, no render states.
            w.Write(1);
            w.Write(sTechnique);
            w.Write(0);
            w.Write(1);
            w.Write("P0");
            w.Write(0);
            w.Write(0);        // vertex shader index
            w.Write(1);        // pixel shader index
            w.Write(false);    // blend state
            w.Write(false);    // depth-stencil state
            w.Write(false);    // rasterizer state

            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();
            byte[] abBody = xBody.ToArray();

            // The effect key lets the device cache effects, so it must differ between effects.
            int iKey = 17;
            foreach (byte b in abBody)
            {
                iKey = unchecked(iKey * 31 + b);
            }

            MemoryStream xMgfx = new MemoryStream();
            BinaryWriter m = new BinaryWriter(xMgfx);
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            m.Write((byte)10);
            m.Write((byte)0);
            m.Write(iKey);
            m.Write(abBody);
            m.Flush();
            byte[] abMgfx = xMgfx.ToArray();

            // XNB: header, one type reader, no shared resources, then the effect object.
            MemoryStream xXnb = new MemoryStream();
            BinaryWriter x = new BinaryWriter(xXnb);
            x.Write(Encoding.ASCII.GetBytes("XNBd"));
            x.Write((byte)5);
            x.Write((byte)0);
            x.Write(0);
            x.Write7BitEncodedInt(1);
            x.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
            x.Write(0);
            x.Write7BitEncodedInt(0);
            x.Write7BitEncodedInt(1);
            x.Write(abMgfx.Length);
            x.Write(abMgfx);
            x.Flush();
            byte[] abXnb = xXnb.ToArray();
            BitConverter.GetBytes(abXnb.Length).CopyTo(abXnb, 6);
            File.WriteAllBytes(sPath, abXnb);
        }

        static void WriteShader(BinaryWriter w, bool bVertex, string sGlsl, byte[] abBuffers, Param[] axParams, (string sSampler, string sTexture)[] axSamplers)
        {
            w.Write(bVertex);
            byte[] abCode = Encoding.ASCII.GetBytes(sGlsl);
            w.Write(abCode.Length);
            w.Write(abCode);

            // Sampler: 2D type, texture slot, sampler slot, no state, GLSL name, parameter index.
            w.Write((byte)axSamplers.Length);
            for (int i = 0; i < axSamplers.Length; i++)
            {
                string sTexture = axSamplers[i].sTexture;
                w.Write((byte)0);
                w.Write((byte)i);
                w.Write((byte)i);
                w.Write(false);
                w.Write(axSamplers[i].sSampler);
                w.Write((byte)Array.FindIndex(axParams, p => p.sName == sTexture));
            }

            w.Write((byte)abBuffers.Length);
            w.Write(abBuffers);

            // Attributes by VertexElementUsage: Position 0, Normal 3, TextureCoordinate 2.
            if (bVertex)
            {
                w.Write((byte)3);
                WriteAttribute(w, "vs_v0", 0);
                WriteAttribute(w, "vs_v1", 3);
                WriteAttribute(w, "vs_v2", 2);
            }
            else
            {
                w.Write((byte)0);
            }
        }

        static void WriteAttribute(BinaryWriter w, string sName, byte bUsage)
        {
            w.Write(sName);
            w.Write(bUsage);
            w.Write((byte)0);
            w.Write((short)0);
        }

        // Arrays are written as a parent with one element parameter per entry; only leaves
        // of numeric type carry (zeroed) default data.
        static void WriteParam(BinaryWriter w, string sName, Param xParam)
        {
            w.Write(xParam.bClass);
            w.Write(xParam.bType);
            w.Write(sName);
            w.Write("");
            w.Write(0);
            w.Write(xParam.bRows);
            w.Write(xParam.bColumns);
            w.Write(xParam.iElements);
            Param xElement = xParam;
            xElement.iElements = 0;
            for (int i = 0; i < xParam.iElements; i++)
            {
                WriteParam(w, "", xElement);
            }
            w.Write(0);
            if (xParam.iElements == 0 && xParam.bType != TEXTURE2D)
            {
                w.Write(new byte[xParam.bRows * xParam.bColumns * 4]);
            }
        }
    }
}
