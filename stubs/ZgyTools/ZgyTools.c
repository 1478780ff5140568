/*
 * Stand-in for the native ZgyTools.dll: getLiveTracesOutline, as SeismicCubeWriter calls it.
 *
 * liveTraces holds one byte per trace, index j * nx + i, non-zero is live. The outline follows the
 * edges of the live bins (half a bin around each live trace); each separate live region and each
 * dead hole gives one ring. Grid positions map to inline and crossline numbers through gridTrans
 * (inline = g0 + i*g1 + j*g2, crossline = g3 + i*g4 + j*g5), and those to X and Y through coorTrans
 * (x = c4 + inl*c0 + crl*c1, y = c5 + inl*c2 + crl*c3). The result is a PolygonZM shape record
 * (shapefile layout with its Z and M extension, little endian) in a buffer allocated here.
 */
#include <stdlib.h>
#include <string.h>

#define SHAPE_POLYGON_ZM 15

typedef struct { int from; int to; int used; } Edge;

static int isLive(const unsigned char *live, int nx, int ny, int i, int j)
{
    return i >= 0 && j >= 0 && i < nx && j < ny && live[j * nx + i] != 0;
}

static int collinear(int a, int b, int v, int vx)
{
    return (b % vx - a % vx) * (v / vx - b / vx) == (v % vx - b % vx) * (b / vx - a / vx);
}

/* Appends v to the ring that starts at start, dropping the last vertex when it lies on the run to v. */
static int addVertex(int *ring, int start, int n, int v, int vx)
{
    if (n - start >= 2 && collinear(ring[n - 2], ring[n - 1], v, vx))
        n--;
    ring[n++] = v;
    return n;
}

static void put(unsigned char **p, const void *v, size_t n)
{
    memcpy(*p, v, n);
    *p += n;
}

void getLiveTracesOutline(const unsigned char *liveTraces, int nx, int ny, const double *gridTrans,
                          const double *coorTrans, unsigned char **shapeData, int *shapeSize)
{
    int vx = nx + 1;                       /* vertices: (a, b) is the bin corner at a - 0.5, b - 0.5 */
    int nEdges = 0, maxEdges = 4 * nx * ny + 1;
    Edge *edges = malloc(sizeof(Edge) * maxEdges);
    int *firstOut = malloc(sizeof(int) * vx * (ny + 1));
    int *nextOut = malloc(sizeof(int) * maxEdges);
    memset(firstOut, -1, sizeof(int) * vx * (ny + 1));

    /* Boundary edges run counter-clockwise around live bins in grid space. */
    for (int j = 0; j < ny; j++)
        for (int i = 0; i < nx; i++)
        {
            if (!isLive(liveTraces, nx, ny, i, j))
                continue;
            int v00 = j * vx + i, v10 = v00 + 1, v11 = v10 + vx, v01 = v00 + vx;
            int side[4][3] = {{!isLive(liveTraces, nx, ny, i, j - 1), v00, v10},
                              {!isLive(liveTraces, nx, ny, i + 1, j), v10, v11},
                              {!isLive(liveTraces, nx, ny, i, j + 1), v11, v01},
                              {!isLive(liveTraces, nx, ny, i - 1, j), v01, v00}};
            for (int s = 0; s < 4; s++)
            {
                if (!side[s][0])
                    continue;
                edges[nEdges].from = side[s][1];
                edges[nEdges].to = side[s][2];
                edges[nEdges].used = 0;
                nextOut[nEdges] = firstOut[side[s][1]];
                firstOut[side[s][1]] = nEdges;
                nEdges++;
            }
        }

    /* Chain the edges into closed rings of vertex ids, dropping vertices inside straight runs. */
    int *ringVerts = malloc(sizeof(int) * (nEdges + 1) * 2);
    int *partStart = malloc(sizeof(int) * (nEdges + 1));
    int nParts = 0, nPoints = 0;
    for (int e0 = 0; e0 < nEdges; e0++)
    {
        if (edges[e0].used)
            continue;
        partStart[nParts++] = nPoints;
        int start = nPoints, e = e0;
        while (e >= 0 && !edges[e].used)
        {
            edges[e].used = 1;
            nPoints = addVertex(ringVerts, start, nPoints, edges[e].from, vx);
            int next = -1;
            for (int o = firstOut[edges[e].to]; o >= 0; o = nextOut[o])
                if (!edges[o].used)
                {
                    next = o;
                    break;
                }
            e = next;
        }
        /* Close the ring; its first vertex may sit inside a straight run too. */
        nPoints = addVertex(ringVerts, start, nPoints, ringVerts[start], vx);
        if (nPoints - start >= 4 && collinear(ringVerts[nPoints - 2], ringVerts[start], ringVerts[start + 1], vx))
        {
            memmove(ringVerts + start, ringVerts + start + 1, sizeof(int) * (nPoints - start - 1));
            ringVerts[nPoints - 2] = ringVerts[start];
            nPoints--;
        }
    }

    int size = 4 + 32 + 4 + 4 + 4 * nParts + 16 * nPoints + 16 + 8 * nPoints + 16 + 8 * nPoints;
    unsigned char *buf = malloc(size), *p = buf;
    double xs[2] = {0, 0}, ys[2] = {0, 0}, zero = 0.0;
    double *px = malloc(sizeof(double) * (nPoints + 1)), *py = malloc(sizeof(double) * (nPoints + 1));
    for (int k = 0; k < nPoints; k++)
    {
        double gi = ringVerts[k] % vx - 0.5, gj = ringVerts[k] / vx - 0.5;
        double inl = gridTrans[0] + gi * gridTrans[1] + gj * gridTrans[2];
        double crl = gridTrans[3] + gi * gridTrans[4] + gj * gridTrans[5];
        px[k] = coorTrans[4] + inl * coorTrans[0] + crl * coorTrans[1];
        py[k] = coorTrans[5] + inl * coorTrans[2] + crl * coorTrans[3];
        if (k == 0 || px[k] < xs[0]) xs[0] = px[k];
        if (k == 0 || px[k] > xs[1]) xs[1] = px[k];
        if (k == 0 || py[k] < ys[0]) ys[0] = py[k];
        if (k == 0 || py[k] > ys[1]) ys[1] = py[k];
    }

    int type = SHAPE_POLYGON_ZM;
    double box[4] = {xs[0], ys[0], xs[1], ys[1]}, range[2] = {0, 0};
    put(&p, &type, 4);
    put(&p, box, 32);
    put(&p, &nParts, 4);
    put(&p, &nPoints, 4);
    put(&p, partStart, 4 * nParts);
    for (int k = 0; k < nPoints; k++)
    {
        put(&p, &px[k], 8);
        put(&p, &py[k], 8);
    }
    for (int zm = 0; zm < 2; zm++)
    {
        put(&p, range, 16);
        for (int k = 0; k < nPoints; k++)
            put(&p, &zero, 8);
    }

    free(edges);
    free(firstOut);
    free(nextOut);
    free(ringVerts);
    free(partStart);
    free(px);
    free(py);
    *shapeData = buf;
    *shapeSize = size;
}
