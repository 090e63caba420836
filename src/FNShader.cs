using System;
using OpenTK;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// A GL program: ColorShader draws vertex colours, TextureShader a texture tinted by them.
    /// Programs are compiled at first use in the current context, and again after the context is
    /// made again.
    /// </summary>
    public class FNShader
    {
        public static FNShader ColorShader = new FNShader(false);
        public static FNShader TextureShader = new FNShader(true);

        /// <summary>
        /// Orthographic projection of the canvas in pixels, y down; set by the canvas each frame.
        /// </summary>
        internal static Matrix4 ProjectionMatrix = Matrix4.Identity;

        internal const int PositionAttribute = 0, ColorAttribute = 1, TexCoordAttribute = 2;

        private const string VertexSource =
            "uniform mat4 mvp;\n" +
            "attribute vec2 position;\n" +
            "attribute vec4 color;\n" +
            "attribute vec2 texCoord;\n" +
            "varying vec4 vColor;\n" +
            "varying vec2 vTexCoord;\n" +
            "void main() {\n" +
            "  gl_Position = mvp * vec4(position, 0.0, 1.0);\n" +
            "  vColor = color;\n" +
            "  vTexCoord = texCoord;\n" +
            "}\n";

        private const string FragmentHeader =
            "#ifdef GL_ES\n" +
            "precision mediump float;\n" +
            "#endif\n" +
            "varying vec4 vColor;\n" +
            "varying vec2 vTexCoord;\n";

        private const string ColorFragmentSource = FragmentHeader +
            "void main() { gl_FragColor = vColor; }\n";

        private const string TextureFragmentSource = FragmentHeader +
            "uniform sampler2D texture;\n" +
            "void main() { gl_FragColor = texture2D(texture, vTexCoord) * vColor; }\n";

        private readonly bool textured;
        private int program;
        private int mvpLocation;

        private FNShader(bool textured)
        {
            this.textured = textured;
        }

        internal bool Textured
        {
            get { return textured; }
        }

        /// <summary>
        /// Makes the program current with the model view matrix times the canvas projection.
        /// </summary>
        internal void Use(Matrix4 modelViewMatrix)
        {
            if (program == 0) Compile();
            GL.UseProgram(program);
            var mvp = modelViewMatrix * ProjectionMatrix;
            GL.UniformMatrix4(mvpLocation, false, ref mvp);
        }

        /// <summary>
        /// Forgets the programs of a context that no longer exists.
        /// </summary>
        internal static void Recontext()
        {
            ColorShader.program = 0;
            TextureShader.program = 0;
        }

        private void Compile()
        {
            var vertexShader = CompileShader(ShaderType.VertexShader, VertexSource);
            var fragmentShader = CompileShader(ShaderType.FragmentShader, textured ? TextureFragmentSource : ColorFragmentSource);
            program = GL.CreateProgram();
            GL.AttachShader(program, vertexShader);
            GL.AttachShader(program, fragmentShader);
            GL.BindAttribLocation(program, PositionAttribute, "position");
            GL.BindAttribLocation(program, ColorAttribute, "color");
            GL.BindAttribLocation(program, TexCoordAttribute, "texCoord");
            GL.LinkProgram(program);
            int linked;
            GL.GetProgram(program, GetProgramParameterName.LinkStatus, out linked);
            if (linked == 0) throw new InvalidOperationException("FNShader: " + GL.GetProgramInfoLog(program));
            mvpLocation = GL.GetUniformLocation(program, "mvp");
        }

        private static int CompileShader(ShaderType type, string source)
        {
            var shader = GL.CreateShader(type);
            GL.ShaderSource(shader, source);
            GL.CompileShader(shader);
            int compiled;
            GL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
            if (compiled == 0) throw new InvalidOperationException("FNShader: " + GL.GetShaderInfoLog(shader));
            return shader;
        }
    }
}
